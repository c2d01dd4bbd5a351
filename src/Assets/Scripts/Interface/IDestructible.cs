using UnityEngine;

/// <summary>
/// Contract for any object that can take damage and be destroyed.
/// </summary>
public interface IDestructible
{
    // 파괴할 대상에게 대미지를 주기
    void SetDamage(int damage);    
    // 파괴할 대상의 체력을 불러오기(HP 바를 그리기 위함)
    int GetCurHealth();
    int GetMaxHealth();
    // 파괴할 대상의 콜라이더 정보를 불러오기(파괴할 대상을 파악하기 위함)
    Collider GetCollider();
    // 파괴되는 대상의 위치를 설정하기(파괴 효과를 출력하기 위함)
    void SetHitPosition(Vector3 pos);
}

// Stand-in for the MarchingBytes object-pool package: the game imports its namespace and uses nothing from it.
namespace MarchingBytes
{
}

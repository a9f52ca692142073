/*
 * Pairs a node index with a pivot index; both start at -1 until assigned.
 */
namespace Zaltanix.Zombies.Controllers.Squads
{
    public class NodePivotDescriptor
    {
        public int nodeIndex;
        public int pivotIndex;

        public NodePivotDescriptor()
        {
            nodeIndex = -1;
            pivotIndex = -1;
        }
    }
}

/*
 * Holds three integer values, edge, block and height; all start at -1 until init sets them
 * together.
 */
namespace Copter
{
    /// <summary>
    /// Class for holding block patterns
    /// </summary>
    public class Block
    {
        public int edge;
        public int block;
        public int height;

        public Block()
        {
            this.edge = this.block = this.height = -1;
        }

        public void init(int e, int b, int h)
        {
            this.edge = e;
            this.block = b;
            this.height = h;
        }
    }
}

/*
 * Holds a start number and an end number behind plain getters and setters, with no check that
 * start does not exceed end.
 */
namespace Paging
{
    internal class PageRange
    {
        private int start;
        private int end;

        public int GetStart()
        {
            return start;
        }

        public void SetStart(int value)
        {
            start = value;
        }

        public int GetEnd()
        {
            return end;
        }

        public void SetEnd(int value)
        {
            end = value;
        }
    }
}

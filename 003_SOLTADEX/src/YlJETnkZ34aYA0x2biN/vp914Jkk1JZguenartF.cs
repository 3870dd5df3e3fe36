/*
 * Holds a serializable record of a label, priority, revision and tag, each with public get and set
 * properties. ToString joins the first three with hyphens and leaves the tag out.
 */
namespace YlJETnkZ34aYA0x2biN
{
    using System;

    [Serializable]
    internal class vp914Jkk1JZguenartF
    {
        string label;
        int priority;
        int revision;
        string tag;


        public vp914Jkk1JZguenartF()
        { }

        /// <summary>
        /// Tag is not set here and stays null until assigned through its property.
        /// </summary>
        public vp914Jkk1JZguenartF(string a, int b, int e)
        {
            this.label = a;
            this.priority= b;
            this.revision = e;
        } 

        public string Label
        {
            set { this.label = value; }
            get { return this.label; }
        }

       
        public int Priority
        {
            set { this.priority= value; }
            get { return this.priority; }
        }

       
        public int Revision
        {
            set { this.revision = value; }
            get { return this.revision; }
        }

        public string Tag
        {
            get
            {
                return this.tag;
            }
            set
            {
                this.tag = value;
            }
        }

        public override string ToString()
        {
            // For example, label "core", priority 2 and revision 5 give "core-2-5".
            return string.Format("{0}-{1}-{2}", this.label, this.priority, this.revision);
        }

    }
}

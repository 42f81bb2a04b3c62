/*
 * Pairs a ColorActionGroup with a boolean flag as a plain mutable holder. Both properties just
 * read and write their backing fields.
 */
using XAMLStudioControls.Enums;

namespace XAMLStudioControls.Items
{
    public class ColorActionGroupValue
    {
        private ColorActionGroup _Group;

        public ColorActionGroup Group
        {
            get { return _Group; }
            set { _Group = value; }
        }
        private bool _Value;

        public bool Value
        {
            get { return _Value; }
            set { _Value = value; }
        }
	
    }

}

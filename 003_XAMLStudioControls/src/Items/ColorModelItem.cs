/*
 * Pairs a ColorModel value with a display name so the model can be shown and picked by name; it
 * holds no logic beyond storing both values.
 */
using XAMLStudioControls.Enums;

namespace XAMLStudioControls.Items {
    public class ColorModelItem {
        #region Variables

        private ColorModel mColorModel;
        private string mName;

        #endregion // Variables

        #region Constructors

        /// <summary>
        /// Neither argument is checked, so a null name is stored as given.
        /// </summary>
        public ColorModelItem(ColorModel model, string name) {
            this.ColorModel = model;
            this.Name = name;
        }

        #endregion // Constructors

        #region Properties

        public ColorModel ColorModel { get { return this.mColorModel; } set { this.mColorModel = value; } }
        public string Name { get { return this.mName; } set { this.mName = value; } }

        #endregion // Properties
    }
}

/*
 * Maps an XML export configuration onto objects for XmlSerializer. The root ExportSettings element
 * holds repeated OS elements, each OS holds repeated IconCategory elements, and each IconCategory
 * holds repeated Setting elements. The identifying data sits in XML attributes, which are kept as
 * plain strings with no parsing or checks. Each class's ToString builds the text shown for it.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace XAMLStudioControls.Utilities.Xml2Objects
{
    /// <summary>
    /// The root element must be named ExportSettings for the serializer to accept the document.
    /// </summary>
    [XmlRoot("ExportSettings")]
    public class ExportSettings
    {
        private List<OS> _OperatingSystems;

        public ExportSettings()
        {}

        /// <summary>
        /// XmlElement on a list, with no XmlArray, means each OS element is a direct child of the
        /// root and has no wrapper element.
        /// </summary>
        [XmlElement("OS")]
        public List<OS> OperatingSystems
        {
            get { return _OperatingSystems; }
            set { _OperatingSystems = value; }
        }
    }
    /// <summary>
    /// One operating system entry, named by its Id and Name attributes, holding the icon categories
    /// for it.
    /// </summary>
    public class OS
    {
        private string _IdField;

        private string _NameField;

        private List<IconCategory> _IconCategories;

        /// <summary>
        /// The Id is kept as text, so numeric-looking ids are not converted or checked.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="Id")]
        public string Id {
            get {
                return this._IdField;
            }
            set {
                this._IdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="Name")]
        public string Name {
            get {
                return this._NameField;
            }
            set {
                this._NameField = value;
            }
        }

        /// <summary>
        /// IconCategory elements sit directly under OS, in document order.
        /// </summary>
        [XmlElement("IconCategory")]
        public List<IconCategory> IconCategories {
            get {
                return this._IconCategories;
            }
            set {
                this._IconCategories = value;
            }
        }

        /// <summary>
        /// Shows the Name attribute, which is null when the attribute is absent.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }

    }
    /// <summary>
    /// A named group of Setting entries within one OS.
    /// </summary>
    public class IconCategory
    {
        private string _NameField;

        private List<Setting> _Settings;

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="Name")]
        public string Name
        {
            get
            {
                return this._NameField;
            }
            set
            {
                this._NameField = value;
            }
        }

        /// <summary>
        /// Setting elements sit directly under IconCategory with no wrapper.
        /// </summary>
        [XmlElement("Setting")]
        public List<Setting> Settings
        {
            get
            {
                return this._Settings;
            }
            set
            {
                this._Settings = value;
            }
        }

        public override string ToString()
        {
            return Name;
        }

    }
    /// <summary>
    /// One export variant described only by string attributes. Sizes and DPI are not parsed into
    /// numbers here.
    /// </summary>
    public class Setting
    {

        private string _Size;

        private string _SymbolSize;

        private string _DPI;

        private string _Color;

        private string _Subfolder;

        private string _Suffix;

        private string _Description;

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="Size")]
        public string Size {
            get {
                return this._Size;
            }
            set {
                this._Size = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="SymbolSize")]
        public string SymbolSize {
            get {
                return this._SymbolSize;
            }
            set {
                this._SymbolSize = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="DPI")]
        public string DPI {
            get {
                return this._DPI;
            }
            set {
                this._DPI = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="Color")]
        public string Color {
            get {
                return this._Color;
            }
            set {
                this._Color = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="Subfolder")]
        public string Subfolder {
            get {
                return this._Subfolder;
            }
            set {
                this._Subfolder = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="Suffix")]
        public string Suffix {
            get {
                return this._Suffix;
            }
            set {
                this._Suffix = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName="Description")]
        public string Description
        {
            get
            {
                return this._Description;
            }
            set
            {
                this._Description = value;
            }
        }



        /// <summary>
        /// Joins five attributes with three spaces between each and leaves out Color and
        /// Description. Size "48", SymbolSize "32", DPI "96", Subfolder "icons" and Suffix "_x"
        /// give "48   32   96   icons   _x", and a missing attribute prints as empty text.
        /// </summary>
        public override string ToString()
        {
            return String.Format("{0}   {1}   {2}   {3}   {4}",Size,SymbolSize,DPI,Subfolder, Suffix);
        }
    }
}

using System;

namespace SMSCenter.SystemClasses.ConfigFile
{
    /// <summary>
    /// Bir ConfigItem' ın field olarak ConfigFile üyeliğini gösterir
    /// Böylelikle WinForm üzerinden bu fıeld'a erişim olanağı kazanılır
    /// Field tanımlanmak için öncelikle bu attribute kullanılmış olmalıdır
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public class ConfigAttribute : Attribute
    {
        #region Fields

        /// <summary>
        /// Kept as a string whatever the member's type.
        /// </summary>
        private string defaultValue;
        /// <summary>
        /// This attribute only carries the flag. It performs no encoding itself.
        /// </summary>
        private bool isCryptic;

        #endregion

        #region Constructors

        /// <summary>
        /// Ini Parameter Atribute Constructor
        /// </summary>
        /// <param name="defaultValue">Parametrenin default değeri</param>
        public ConfigAttribute(string defaultValue)
            : this(defaultValue, false)
        { }

        /// <summary>
        /// Create new ConfigAttribute 
        /// </summary>
        /// <param name="defaultValue">Config file default value</param>
        /// <param name="isCryptic">Є if true config file's valu is encoding<seealso cref="Base64 Coding"/></param>
        /// <remarks>
        /// Cryptic true ise örneğin xml config dosyasının value'ları 
        /// <![CDATA[(<value>IU53NV0eJgQ3VlQ=</value>) ile gosterilirken, 
        /// false in dosya içinde <value>localhost</value> şeklinde oluşur.
        /// ]]>
        /// </remarks>
        public ConfigAttribute(string defaultValue, bool isCryptic)
        {
            // Goes through the public setters, so named arguments in an attribute usage can still
            // override both values.
            this.DefaultValue = defaultValue;
            this.IsCryptic = isCryptic;
        }

        #endregion

        #region Public Properties

        public string DefaultValue
        {
            get { return defaultValue; }
            set { defaultValue = value; }
        }

        public bool IsCryptic
        {
            get { return isCryptic; }
            set { isCryptic = value; }
        }

        #endregion
    }
}

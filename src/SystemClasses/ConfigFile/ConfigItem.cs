namespace SMSCenter.SystemClasses.ConfigFile
{
    using System;
    using System.Reflection;

    #region Class ConfigItem
    /// <summary>
    /// ConfigItem
    /// </summary>
    [Serializable]
    public class ConfigItem
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigItem"/> class.
        /// </summary>
        public ConfigItem()
        {

        }

        /// <summary>
        /// The Name field
        /// </summary>
        public String Name;

        /// <summary>
        /// The Value field
        /// </summary>
        public String Value;

        /// <summary>
        /// The Comment field
        /// </summary>
        public String Comment;

        /// <summary>
        /// The Type field
        /// </summary>
        public String Type;

        /// <summary>
        /// The Cryptic field
        /// </summary>
        public bool Cryptic;

        /// <summary>
        /// The TargetMemberInfo field
        /// </summary>
        public MemberInfo TargetMemberInfo;
    }
    #endregion
}

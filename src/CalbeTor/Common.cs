using UnityEngine;

namespace CalbeTor
{
    /// <summary>
    /// Shared switches and the language check.
    /// </summary>
    public class Common
    {
        static Common _instance;
        public static Common instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new Common();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Shows the ad state line in "LogShowText" (toggled by ResetAD.AdLogSwitch).
        /// </summary>
        public bool logOpen = false;

        /// <summary>
        /// Set by the remote "AdTest" key; lets ResetAD fetch the test ad config.
        /// </summary>
        public bool adTestOpen = false;

        /// <summary>
        /// 1 for Chinese (simplified, traditional or unspecified), 0 for any other language.
        /// </summary>
        public int isChineseLanguge()
        {
            SystemLanguage language = Application.systemLanguage;
            if (language == SystemLanguage.Chinese
                || language == SystemLanguage.ChineseSimplified
                || language == SystemLanguage.ChineseTraditional)
            {
                return 1;
            }
            return 0;
        }
    }
}

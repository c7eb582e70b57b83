/*
 * Holds version strings and two message texts in public fields, which JsonUtility maps to JSON
 * keys of the same names.
 */
using System;

namespace RenraVio
{
    [Serializable]
    public class LoginConfig
    {
        public string appconfig_version;
        public string battlestats_version;
        public string challenge_version;
        public string collection_version;
        public string viewdata_version;
        public string daily_message;
        public string personal_warning;

        public LoginConfig()
        {
        }

        /// <summary>
        /// Only the five version fields are listed, one per line; both message fields are left out.
        /// </summary>
        public override string ToString()
        {
            return "App Config V" + appconfig_version + "\n" +
            "Battle Stats V" + battlestats_version + "\n" +
            "Challenge V" + challenge_version + "\n" +
            "Collection V" + collection_version + "\n" +
            "View Data V" + viewdata_version;
        }
    }
}

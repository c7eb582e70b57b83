/*
 * Lists server environments, and ServerTypeSelect offers only TEST and DEV.
 */
using SmartLocalization;
using UnityEngine;

namespace RenraVio
{
    #region Enums
	public enum ServerType {
		TEST,
        DEV,
        PRODUCTION
	}
	public enum ServerTypeSelect {
		TEST,
		DEV
	}
	#endregion
}

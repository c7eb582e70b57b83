/*
 * Serialisable type with no fields, returned through ProfileManager by
 * DataManager.GetTempGameState.
 */
using System;

namespace RenraVio
{
	[Serializable]
	public class TempGameState
	{
		
	}
}

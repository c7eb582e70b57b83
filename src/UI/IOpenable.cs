/*
 * Contract for UI elements that can be opened and closed.
 */
using UnityEngine;

namespace RenraVio.UI {
	public interface IOpenable {
		void Open();
		void Close();
	}
}

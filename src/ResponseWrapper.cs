using System.Collections.Generic;
using RenraVio.UI;

namespace RenraVio
{
	/// <summary>
	/// The result of one request: the HTTP status, the parsed content on success, and the error
	/// data on failure. Error codes come from the server body or from SetOfflineError.
	/// </summary>
	public class ResponseWrapper<T>
	{
		public long status;
		public T content;
		public DataManager.ErrorData errorData;

		/// <summary>
		/// Status 200 with no error data. A 200 whose body could not be read still fails, because
		/// that sets an offline error.
		/// </summary>
		public bool Success()
		{
			return status == 200 && errorData == null;
		}

		public bool Error()
		{
			return !Success();
		}

		/// <summary>
		/// Records an error found on the client side (the O codes of ErrorCodes); status is left as
		/// it was.
		/// </summary>
		public void SetOfflineError(string code)
		{
			errorData = new DataManager.ErrorData
			{
				errcode = code,
				args = new string[0]
			};
		}

		/// <summary>
		/// Empty when there is no error data.
		/// </summary>
		public string ErrorCode
		{
			get { return errorData != null ? errorData.errcode : string.Empty; }
		}

		/// <summary>
		/// True for the codes that end the session (ErrorCodes.KeyErrors).
		/// </summary>
		public bool HasKeyError()
		{
			return Error() && ErrorCodes.KeyErrors.Contains(ErrorCode);
		}

		/// <summary>
		/// The error shown to the player for ErrorCode. Codes missing from the table, and no code
		/// at all, give ServerError.
		/// </summary>
		public VisibleErrorType VisibleErrorType
		{
			get
			{
				VisibleErrorType type;
				if (ErrorCode != null && ErrorCodes.VisibleTypes.TryGetValue(ErrorCode, out type))
				{
					return type;
				}
				return VisibleErrorType.ServerError;
			}
		}
	}

	/// <summary>
	/// Every error code of the client (O..) and of the server, with the error the player sees.
	/// The server answers an error with a status other than 200 and {"errcode":"CODE","args":[]}.
	/// </summary>
	public static class ErrorCodes
	{
		public static readonly Dictionary<string, VisibleErrorType> VisibleTypes = new Dictionary<string, VisibleErrorType>
		{
			// Client
			{ "O01", VisibleErrorType.InternetError },	// forced offline by config, nothing sent
			{ "O02", VisibleErrorType.InternetError },	// error status with an empty body (no answer)
			{ "O03", VisibleErrorType.UserPassWrong },	// input failed pre-validation (name 3-20, password 6-20)
			{ "O04", VisibleErrorType.InvalidCode },	// unlock code rejected locally
			{ "O05", VisibleErrorType.ServerSync },	// new data downloaded, the game restarts on it
			{ "O06", VisibleErrorType.ServerError },	// the answer could not be parsed
			{ "O07", VisibleErrorType.InternetError },	// request timeout

			// Server: accounts and keys
			{ "A01", VisibleErrorType.UserPassWrong },	// wrong password
			{ "A02", VisibleErrorType.UserPassWrong },	// unknown user
			{ "A03", VisibleErrorType.UserPassWrong },	// user name already taken (register)
			{ "A04", VisibleErrorType.BlockedUser },	// user blocked
			{ "A10", VisibleErrorType.ServerError },	// request body missing or malformed
			{ "A20", VisibleErrorType.ServerError },	// key unknown or expired (ends the session)
			{ "A21", VisibleErrorType.ServerError },	// no key sent (ends the session)

			// Server: app version
			{ "V01", VisibleErrorType.Version },	// app version older than the server's minimum

			// Server: unlock codes
			{ "C01", VisibleErrorType.InvalidCode },	// unknown code
			{ "C02", VisibleErrorType.DuplicatedCode },	// code already used
			{ "C03", VisibleErrorType.InvalidCode },	// code in the wrong format

			// Server: shards
			{ "S01", VisibleErrorType.ServerError },	// not enough shards
			{ "S02", VisibleErrorType.ServerError },	// item unknown, not for shards, or already unlocked

			// Server: game state
			{ "G01", VisibleErrorType.ServerSync },	// game state rejected, out of sync with the server

			// Server: other
			{ "R01", VisibleErrorType.ServerError },	// unknown request
			{ "R02", VisibleErrorType.ServerError },	// internal server error
		};

		/// <summary>
		/// Codes that end the session: the player is logged out and sent back to the start.
		/// </summary>
		public static readonly HashSet<string> KeyErrors = new HashSet<string> { "A20", "A21" };
	}
}

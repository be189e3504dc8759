/*
 * Both overloads end in the byte-array one, which reports any failure through the IError instead
 * of throwing and leaves hexHash unset in that case.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using SolriVan.Shared;

namespace SolriVan
{
	//
	// MD5 as lower-case hex text (file de-duplication, password and token hashes).
	//
	public static class Hash
	{
		/// <summary>
		/// Set by the Context constructor on the first call, and then reused as the context name.
		/// </summary>
		private static string nameComputeMD5;

		public static bool ComputeMD5(string text, ref string hexHash, IError ierror, Context caller)
		{
			// Null text hashes as the empty string, and the text is encoded as UTF-8 before
			// hashing.
			return ComputeMD5(Encoding.UTF8.GetBytes(text ?? ""), ref hexHash, ierror, caller);
		}

		public static bool ComputeMD5(byte[] data, ref string hexHash, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameComputeMD5);
			try
			{
				using (MD5 md5 = MD5.Create())
				{
					StringBuilder hex = new StringBuilder();
					foreach (byte b in md5.ComputeHash(data))
						hex.Append(b.ToString("x2"));
					// MD5 gives 16 bytes and each byte becomes two hex digits, so the result is 32
					// characters.
					hexHash = hex.ToString();
				}
				return true;
			}
			catch (Exception e)
			{
				return ierror.ExceptionError(context, e);
			}
		}
	}
}

/*
 * Stores file contents in the database without duplicates, keyed by an MD5 hash. Before inserting,
 * each create method hashes the content and looks for an existing row with that hash, and it
 * returns the existing ID when one is found. Binary files and raw message text use separate find
 * and add procedures, and raw message text is gzip-compressed before it is stored. GetFileBinary
 * reads stored bytes back, and GetFileText checks the in-memory textForFile table before it
 * queries.
 */
using System;
using System.Text;

using Sample;
using static SolriVan.Shared.iService.Database.Procedures;
using SolriVan.Shared.Database;


namespace SolriVan.Shared.iService.Objects
{
	public class Files
	{
		public Tenant tenant;

		public Files (Tenant owner)
		{
			this.tenant = owner;
		}

		/// <summary>
		/// Text keyed by file ID, which GetFileText consults before the database. GetFileText reads
		/// from this table but does not add to it.
		/// </summary>
		public StringTable<string> textForFile = new StringTable<string> ();

		static string nameCreateFileBytes = "iService.Objects.Files.Create";
		public bool CreateFileBinary (byte[] bytes, ref string fileID, IError ierror, Context caller)
		{
			Context fr = new Context (caller, ref nameCreateFileBytes);
			try
			{
				string hash = "";

				if (!Hash.ComputeMD5 (bytes, ref hash, ierror, fr))
				{
					return false;
				}

				// The ID is reset so that a find which returns no row leaves it null, and null is
				// the signal that the content is new.
				fileID = null;

				if (!iServiceFilesFind.SingleOrNoResultString (fr.connection, hash, ref fileID, ierror, fr))
				{
					return false;
				}
			
				// have it already

				if (fileID != null)
				{
					return true;
				}

				if (!iServiceFilesAdd.SingleResultString (fr.connection, hash, bytes, ref fileID, ierror, fr))
				{
					return false;
				}

				return true;
			}
			catch (System.Exception e)
			{
				return ierror.ExceptionError (fr, e);
			}
		}

		static string nameCreateFileRawMessage = "iService.Objects.Files.CreateFileRawMessage";
		/// <summary>
		/// created is true only when a new row was inserted; it is false when matching content
		/// already existed.
		/// </summary>
		public bool CreateFileRawMessage (string textFileContents, ref bool created, ref string fileID, IError ierror, Context caller)
		{
			Context fr = new Context (caller, ref nameCreateFileRawMessage);
			try
			{
				created = false;

				string hash = "";

				if (!Hash.ComputeMD5 (textFileContents, ref hash, ierror, fr))
				{
					return false;
				}

				fileID = null;

				if (!iServiceFilesRawMessagesFind.SingleOrNoResultString (fr.connection, hash, ref fileID, ierror, fr))
				{
					return false;
				}
			
				// have it already

				if (fileID != null)
				{
					return true;
				}

				// The hash is taken from the uncompressed text, so lookups match regardless of
				// compression. Only the stored copy is gzipped.
				byte[] gzipped = Text.GZip (textFileContents);

				if (!iServiceFilesRawMessagesAdd.SingleResultString (fr.connection, hash, gzipped, ref fileID, ierror, fr))
				{
					return false;
				}

				created = true;

				return true;
			}
			catch (System.Exception e)
			{
				return ierror.ExceptionError (fr, e);
			}
		}

		static string nameFindFileBinary = "iService.Objects.Files.FindFileBinary";
		/// <summary>
		/// A lookup only: fileID is null when no stored file has the same hash.
		/// </summary>
		public bool FindFileBinary (byte[] bytes, ref string fileID, IError ierror, Context caller)
		{
			Context fr = new Context (caller, ref nameFindFileBinary);
			try
			{
				string hash = "";
				if (!Hash.ComputeMD5 (bytes, ref hash, ierror, fr))
				{
					return false;
				}
				fileID = null;
				if (!iServiceFilesFind.SingleOrNoResultString (fr.connection, hash, ref fileID, ierror, fr))
				{
					return false;
				}
				return true;
			}
			catch (System.Exception e)
			{
				return ierror.ExceptionError (fr, e);
			}
		}

		static string nameGetFileBinary = "iService.Objects.Files.GetFileBinary";
		/// <summary>
		/// A missing row is an internal error. Column 0 is cast directly to a byte array.
		/// </summary>
		public bool GetFileBinary (string fileID, ref byte[] contents, IError ierror, Context caller)
		{
			Context fr = new Context (caller, ref nameGetFileBinary);
			try
			{
				using (Invocation i1 = iServiceFilesGet.Invoke (fr.connection, CompareID.StringID (fileID), ierror, fr))
				{
					if (i1 == null) return false;

					if (!i1.Read ())
					{
						return ierror.InternalError (fr, "Invalid file ID.");
					}

					contents = (byte[])i1.GetValue (0);
				}

				return true;
			}
			catch (System.Exception e)
			{
				return ierror.ExceptionError (fr, e);
			}
		}

		static string nameGetFileText = "iService.Objects.Files.GetFileText";
		public bool GetFileText (string fileID, ref string textBody, IError ierror, Context caller)
		{
			Context fr = new Context (caller, ref nameGetFileText);
			try
			{
				// A cached text is returned without a query.
				if (textForFile.ContainsKey (fileID))
				{
					textBody = textForFile [fileID];
					return true;
				}

				using (Invocation i1 = iServiceFilesTextGet.Invoke (fr.connection, CompareID.StringID (fileID), ierror, fr))
				{
					if (i1 == null) return false;

					if (!i1.Read ())
					{
						return ierror.InternalError (fr, "Invalid file ID.");
					}

					textBody = i1.GetString (0);
				}

				return true;
			}
			catch (System.Exception e)
			{
				return ierror.ExceptionError (fr, e);
			}
		}
	}
}

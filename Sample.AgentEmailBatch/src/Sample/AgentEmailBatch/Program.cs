/*
 * Runs a batch from a CSV input file against a web service. Options are removed from the arguments
 * first, and the four values left give the file, URL and credentials. After logging in, each input
 * line is either submitted to a form or used to find, update and act on a contact. Static flags
 * set by GetOptionalParameters choose the branch taken for every line. Login, form-load or
 * file-open failures stop the run before any line is read, while per-line errors are logged and
 * counted.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SampleProxy.iService;
using Microsoft.VisualBasic.Devices;

namespace Sample.AgentEmailBatch
{
	class Program
	{
		/// <summary>
		/// Set only by GetOptionalParameters, which accepts each action flag only while no other
		/// action flag or formID is set, so at most one action is chosen.
		/// </summary>
		static bool renameInput;
		static bool doAgentEmail;
		static bool doTicket;
		static bool doNotePublic;
		static bool doNotePrivate;

		/// <summary>
		/// A non-null value switches every line to form submission instead of contact handling.
		/// </summary>
		static string formID;

		static string inputFileName;
		static string serviceURL;
		static string userName;
		static string userPassword;

		static void Main( string[] args )
		{
			// Must run before the length check, because recognised options are removed; a rejected
			// conflicting option stays in the array, so the count is no longer four and usage is
			// printed.
			GetOptionalParameters( ref args );

			if ( args.Length != 4 )
			{
				Console.WriteLine( "Usage: AgentEmailBatch \"input_filename.csv\" \"webservice URL\" \"agent_user_name\" \"password\" [-renameinput] [-formid ## | -agentemail | -ticket | -notepublic | -noteprivate]" );
				return;
			}

			inputFileName = args[0];
			serviceURL = args[1];
			userName = args[2];
			userPassword = args[3];

			iService webServices = new iService();
			webServices.Timeout = 10000000;
			webServices.Url = serviceURL;

			Clock clock = new Clock();
			// Elapsed time is the difference of two TickCount readings, treated as milliseconds
			// when the TimeSpan is built below.
			int startTime = clock.TickCount;

			string returnError = "";

			if ( !Sample.Program.Login( webServices, userName, userPassword, ref returnError ) )
			{
				Sample.Program.LogFileError( inputFileName, string.Format( "Login failure: {0}", returnError ) );
				return;
			}

			FormSubmitter formSubmitter = null;
			if ( formID != null )
			{
				formSubmitter = new FormSubmitter();
				if ( !formSubmitter.LoadForm( formID, null, webServices, ref returnError ) )
				{
					Sample.Program.LogFileError( inputFileName, string.Format( "Form Error: {0}", returnError ) );
					return;
				}
			}

			InputFile inputFile = null;
			int contactsCreated = 0;

			// The flag is true only when no form is used; the contactsCreated value filled here is
			// replaced by zero below.
			if ( !InputFile.OpenFile( webServices, inputFileName, (formID == null), ref inputFile, ref contactsCreated, ref returnError ) )
			{
				Sample.Program.LogFileError( inputFileName, returnError );
				return;
			}

			Interaction interaction = new Interaction( inputFile );
			Contact contact = new Contact( inputFile );

			int countSuccess = 0;
			contactsCreated = 0;
			int countErrors = 0;

			for ( InputFile.Line currLine = inputFile.NextLine(); currLine != null; currLine = inputFile.NextLine() )
			{
				// A line carrying a parse error is logged and counted without any service call.
				if ( currLine.error != null )
				{
					Sample.Program.LogContactError( inputFileName, currLine.error );
					countErrors++;
				}
				else
				{
					if ( formSubmitter != null )
					{
						StringTable<string> formValues = new StringTable<string>();
						inputFile.GetFormValues( formValues );

						FormsSubmitResult formResult = Pointer.KeepNotNull( webServices.FormsSubmit( formID, formValues.ToProxy(), null ) );
						
						// All returned errors are joined with CRLF into one logged message, and
						// the line is skipped before the success count.
						if (formResult.errors != null && formResult.errors.Length > 0)
						{
							returnError = "";
							string separator = "";

							foreach( string error in formResult.errors )
							{
								returnError += separator;
								returnError += error;
								separator = "\r\n";
							}

							Sample.Program.LogContactError( inputFileName, returnError );
							countErrors++;

							continue;
						}
					}
					else
					{
						if ( !contact.FindContact( webServices, ref returnError ) )
						{
							Sample.Program.LogContactError( inputFileName, returnError );
							countErrors++;
							continue;
						}

						// Counted before UpdateContact, so a line whose contact had a null
						// ContactID counts as created even if a later step fails; three such lines
						// add 3.
						contactsCreated += ( inputFile.ContactID == null ) ? 1 : 0;

						if ( !contact.UpdateContact( webServices, ref returnError ) )
						{
							Sample.Program.LogContactError( inputFileName, returnError );
							countErrors++;
							continue;
						}

						// Only the one enabled action is called; with no action flag the condition
						// is false and the line counts as a success after the update.
						if ( ( doAgentEmail && !interaction.SendAgentEmail( webServices, ref returnError ) ) ||
							( doTicket && !interaction.CreateTicket( webServices, ref returnError ) ) ||
							( doNotePublic && !interaction.CreateNote( webServices, true, ref returnError) ) ||
							( doNotePrivate && !interaction.CreateNote( webServices, false, ref returnError) ) )
						{
							Sample.Program.LogEmailError( inputFileName, returnError );
							countErrors++;
							continue;
						}
					}

					countSuccess++;
				}
			}

			RenameInputFile();

			int endTime = clock.TickCount;

			// For example, a difference of 90500 gives 00:01:30.5000000.
			TimeSpan ts = new TimeSpan( 0, 0, 0, 0, endTime - startTime );

			string resultMessage = string.Format( "Finished processing: {0} success, {1} failed{2}.  Total running time: {3}", countSuccess, countErrors, ( formSubmitter == null ) ? string.Format( ", {0} contacts created", contactsCreated ) : "", ts.ToString() );
			Console.WriteLine( resultMessage );

			Sample.Program.ResultFileLog( inputFileName, resultMessage );
		}

		static void RenameInputFile()
		{
			if ( !renameInput )
				return;

			// For data\batch.csv, filename is batch.csv and filePath keeps data\ with its trailing
			// separator.
			string filename = Path.GetFileName( inputFileName );
			string filePath = inputFileName.Substring( 0, inputFileName.Length - filename.Length );

			DateTime now = DateTime.Now;

			// The new name stays in the same folder: an eight-digit year-month-day prefix, a
			// space, then the original name.
			string newFileName = string.Format( "{4}{0}{1}{2} {3}", now.Year.ToString( "D4" ), now.Month.ToString( "D2" ), now.Day.ToString( "D2" ), filename, filePath );

			try
			{
				File.Move( inputFileName, newFileName );
			}
			catch
			{
				// A failed move only prints a message; the result is still logged afterwards.
				Console.WriteLine( "Failed to rename input file to {0}", newFileName );
			}
		}

		static void GetOptionalParameters( ref String[] args )
		{
			List<string> cleanedArgs = new List<string>();

			// k keeps the original length, and the extra i++ in the -formid branch skips the
			// consumed value.
			for ( int i = 0, k = args.Length; i < k; i++ )
			{
				if ( Compare.Comp( args[ i ], "-renameinput" ) )
				{
					renameInput = true;
				}
				else if ( Compare.Comp( args[ i ], "-agentemail" ) && !doTicket && !doNotePrivate && !doNotePublic && formID == null )
				{
					doAgentEmail = true;
				}
				else if ( Compare.Comp( args[ i ], "-ticket" ) && !doAgentEmail && !doNotePrivate && !doNotePublic && formID == null )
				{
					doTicket = true;
				}
				else if ( Compare.Comp( args[ i ], "-notepublic" ) && !doAgentEmail && !doNotePrivate && !doTicket && formID == null )
				{
					doNotePublic = true;
				}
				else if ( Compare.Comp( args[ i ], "-noteprivate" ) && !doAgentEmail && !doNotePublic && !doTicket  && formID == null )
				{
					doNotePrivate = true;
				}
                else if (Compare.Comp(args[i], "-formid") && !doAgentEmail && !doNotePrivate && !doNotePublic && !doTicket && (i + 1) < k)
				{
					formID = args[ i + 1 ];
					i++;
				}
				else
				{
					cleanedArgs.Add( args[ i ] );
				}
			}

			args = cleanedArgs.ToArray();
		}
	}
}

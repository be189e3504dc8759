/*
 * Loads a comma-separated file of records into memory and hands them out one at a time through the
 * Interaction.Source and Contact.Source members. OpenFile reads the first record as the header and
 * lets the shared InputFields decide what each column means. It then parses every remaining record
 * into a Line that keeps its raw text, its split fields and any field-count error. NextLine
 * advances a cursor, and all forwarding properties and Get methods read from the line it last
 * returned, so NextLine must have returned a line before any of them is used.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using SampleProxy.iService;

namespace Sample
{
  public class InputFile : Interaction.Source, Contact.Source
  {
    /// <summary>
    /// Every Line shares this instance, so the header read in OpenFile governs how each record's
    /// fields are interpreted.
    /// </summary>
    private InputFields columns = new InputFields ();
    private List<Line> lines = new List<Line> ();
    public Line headerRecord;
    /// <summary>
    /// Cursor for NextLine; it starts at 0 and is never reset, so each line is handed out once.
    /// </summary>
    private int nextLineIndex;
    private Line lineCurrent;

    /// <summary>
    /// input is replaced even when the method fails. recordCount includes lines that carry a
    /// field-count error, because those are kept too.
    /// </summary>
    public static bool OpenFile (iService proxy, string fileName, bool contactPropertyRequired, ref InputFile input, ref int recordCount, ref string userError)
            {
      input = new InputFile ();
      StreamReader file;
      try {
        file = System.IO.File.OpenText (fileName);
      } catch (Exception e) {
        userError = String.Format ("Failed to open file: {0}", e.Message);
        return false;
      }
      using (file) {
        int lineNumber = 1;
        input.headerRecord = new InputFile.Line (input.columns);
        input.headerRecord.text = file.ReadLine ();
        // An empty file has no header text, which ReadHeader rejects as no fields.
        input.headerRecord.fields = input.headerRecord.text == null ? new string [0] : ParseFields (ref input.headerRecord.text, file);
            
        if (!input.columns.ReadHeader (proxy, input.headerRecord.fields, contactPropertyRequired, ref userError)) {
          userError = String.Format ("Invalid column headers: {0}", userError);
          return false;
        }
            
        Line record = null;
        // ReadLine gives a null record for a blank line, which is skipped; only end of file
        // stops the loop.
        while (input.ReadLine (file, ref record, ref lineNumber)) {
          if (record != null) {
            input.lines.Add (record);
          }
        }
        recordCount = input.lines.Count;
        return true;
      }
    }
        
    /// <summary>
    /// A blank line yields true with a null record. Any other line is returned even when its field
    /// count is wrong, with error set and canRetry false.
    /// </summary>
    private bool ReadLine (StreamReader file, ref Line _lineRecord, ref int lineNumber)
            {
      InputFile.Line lineRecord = new InputFile.Line (this.columns);
      lineNumber = lineNumber + 1;
      lineRecord.text = file.ReadLine ();
      lineRecord.number = lineNumber;
      if (lineRecord.text == null)
        return false;
      else if (lineRecord.text.Length < 1) {
        _lineRecord = null;
        return true;
      }
            
      // text is passed by ref because ParseFields may join following physical lines into it.
      lineRecord.fields = ParseFields (ref lineRecord.text, file);
      _lineRecord = lineRecord;
            
      if (lineRecord.fields.Length != this.columns.Count) {
        lineRecord.error = String.Format ("{0}Expected {1} field{2}, found {3}.", lineRecord.Label, this.columns.Count, this.columns.Count == 1 ? "" : "s", lineRecord.fields.Length);
        lineRecord.canRetry = false;
        return true;
      }
      
      // A non-empty ImportIServiceID column seeds the line's ContactID, which the ContactID setter
      // can still overwrite.
      if (lineRecord.ImportIServiceID != null && lineRecord.ImportIServiceID.Length > 0) {
        lineRecord.ContactID = lineRecord.ImportIServiceID;
      }

      return true;
    }

    /// <summary>
    /// After the last line it returns null but leaves lineCurrent on that last line, so the
    /// forwarding members keep reading it.
    /// </summary>
    public Line NextLine ()
            {
      if ((nextLineIndex < 0) || (nextLineIndex >= lines.Count))
        return null;
      lineCurrent = lines [nextLineIndex];
      nextLineIndex++;
      return lineCurrent;
    }

    public void GetFormValues (StringTable<string> inputs)
            {
      lineCurrent.GetFormValues (inputs);
    }

    public SetProperty[] GetContactProperties ()
            {
      return lineCurrent.GetContactProperties ();
    }

    public string ContactID {
      get {
        return (lineCurrent.ContactID);
      }
      set {
        lineCurrent.ContactID = value;
      }
    }

    public string AgentEmailTopicID {
      get {
        return (lineCurrent.AgentEmailTopicID);
      }
    }

    public string AgentEmailSegmentID {
      get {
        return (lineCurrent.AgentEmailSegmentID);
      }
    }

    public string AgentEmailMailboxID {
      get {
        return (lineCurrent.AgentEmailMailboxID);
      }
    }

    public string AgentEmailBody {
      get {
        return (lineCurrent.AgentEmailBody);
      }
    }

    public string AgentEmailNote {
      get {
        return (lineCurrent.AgentEmailNote);
      }
    }

    public string AgentEmailAddRef {
      get {
        return (lineCurrent.AgentEmailAddRef);
      }
    }

    public string AgentEmailSubject {
      get {
        return (lineCurrent.AgentEmailSubject);
      }
    }

    public string AgentEmailToAddress {
      get {
        return (lineCurrent.AgentEmailToAddress);
      }
    }

    public string ImportContactID {
      get {
        return lineCurrent.ImportContactID;
      }
    }

    public string ImportEmailAddress {
      get {
        return lineCurrent.ImportEmailAddress;
      }
    }

    public string ImportAgentID {
      get {
        return lineCurrent.ImportAgentID;
      }
    }

    public string ImportIServiceID {
      get {
        return lineCurrent.ImportIServiceID;
      }
    }

    public string ImportInteractionID {
      get {
        return lineCurrent.ImportInteractionID;
      }
    }

    public string ImportMailboxName {
      get {
        return lineCurrent.ImportMailboxName;
      }
    }

    public string ImportSubject {
      get {
        return lineCurrent.ImportSubject;
      }
    }

    public string ImportTimeStamp {
      get {
        return lineCurrent.ImportTimeStamp;
      }
    }

    public string ImportBodyPlain {
      get {
        return lineCurrent.ImportBodyPlain;
      }
    }

    public string ImportBodyReply {
      get {
        return lineCurrent.ImportBodyReply;
      }
    }

    public string Label {
      get {
        return lineCurrent.Label;
      }
    }

    public int LineNumber {
      get {
        return lineCurrent.LineNumber;
      }
    }
        
    public SetProperty[] GetInteractionProperties ()
            {
      return lineCurrent.GetInteractionProperties ();
    }

    /// <summary>
    /// Uses the first contact-property column's ID regardless of the current line, so it works
    /// before NextLine.
    /// </summary>
    public string ContactSearchFieldID {
      get {
        return columns.ContactProperty (0).propertyID;
      }
    }

    public string ContactSearchValue {
      get {
        return lineCurrent.ContactSearchValue;
      }
    }

    public AttachmentUpload[] GetFileUpload (string fieldBaseName)
            {
      return null;
    }

		/// <summary>
		/// Splits one record into fields. A comma ends a field unless it is inside quotes, and a
		/// doubled quote inside quotes gives one literal quote: 1,"x, ""y""",z gives 1, x, "y" and
		/// z. The last field is always added, so "a," gives two fields and an empty line gives one
		/// empty field.
		/// </summary>
		private static string[] ParseFields (ref string text, TextReader file)
		{
			List<string> fields = new List<string>();
			StringBuilder gather = new StringBuilder();

			// inQuotes means the current field opened with a quote. inQuote means a quote was just
			// seen inside it; the next character decides whether that quote closes the field or is
			// the first half of a doubled quote.
			bool inQuotes = false;
			bool inQuote = false;
			int index = 0;
			do {
				int max = text.Length;
				for (int i = index; i < max; i++) {
					char c = text[i];
					// A comma right after a closing quote also ends the field, because inQuote is
					// still set at that point.
					if ((c == ',') && ((!inQuotes) || (inQuotes && inQuote))) {
						fields.Add(gather.ToString());
						gather = new StringBuilder();
						inQuotes = inQuote = false;
					} else {
						if (inQuotes) {
							if (inQuote) {
								if (c == '"') {
									gather.Append('"');
								} else {
									inQuotes = false;
								}
								inQuote = false;
							} else {
								if (c == '"')
									inQuote = true;
								else
									gather.Append(c);
							}
						} else {
							if (c == '"') {
								inQuotes = true;
								inQuote = false;
							} else {
								gather.Append(c);
							}
						}
					}
				}

				// At the end of a physical line, a pending quote closes the field, while an open
				// quote pulls in the next physical line.
				if (inQuotes) {
					if (inQuote) {
						inQuotes = inQuote = false;
					} else {
						string nextText = file.ReadLine();
						// Reaching end of file inside quotes ends parsing with whatever was
						// gathered.
						if (nextText == null) {
							inQuotes = false;
						} else {
							// The line break is kept both in the field and in text. index points
							// past the old text and its two break characters, so scanning resumes
							// at the new line's first character. For the 4-character text a,"b,
							// index becomes 6.
							gather.Append("\r\n");
							index = text.Length + 2;
							text = text + "\r\n" + nextText;
						}
					}
				}
			} while (inQuotes);

			fields.Add(gather.ToString());


			return fields.ToArray();
		}

        /// <summary>
        /// One parsed record. Its fields line up by index with the shared columns, and ContactID is
        /// held per line rather than read from a column.
        /// </summary>
        public class Line : Interaction.Source, Contact.Source
        {
            public int number;
            public string text;
            public string[] fields;
            public string error;
            public bool canRetry;

            private InputFields columns;
	    private string lineContactID = null;

            public Line(InputFields columns)
            {
                this.columns = columns;
            }

            public string AgentEmailTopicID {
              get {
                    return GetColumn (InputFields.ColumnType.AgentEmailTopicID);
              }
            }

            public string AgentEmailSegmentID {
              get {
                    return GetColumn (InputFields.ColumnType.AgentEmailSegmentID);
              }
            }

            public string AgentEmailMailboxID {
              get {
                    return GetColumn (InputFields.ColumnType.AgentEmailMailboxID);
              }
            }

            public string AgentEmailBody {
              get {
                    return GetColumn (InputFields.ColumnType.AgentEmailBody);
              }
            }
            public string AgentEmailSubject {
              get {
                    return GetColumn (InputFields.ColumnType.AgentEmailSubject);
              }
            }
            public string AgentEmailToAddress {
              get {
                    return GetColumn (InputFields.ColumnType.AgentEmailToAddress);
              }
            }

            public string ContactID {
              get {
                // e.g. AgentEmailCreate to a contact login
                return lineContactID;
              }
              set {
                lineContactID = value;
              }
            }

            /// <summary>
            /// Every column is visited, but contactIndex advances only on contact-property columns,
            /// so the nth such column maps to ContactProperty(n). Values are grouped by property
            /// ID: two phone columns holding "" and "555" give one phone entry with the single
            /// value 555. Empty fields are dropped, but their property still appears, possibly with
            /// no values.
            /// </summary>
            public SetProperty[] GetContactProperties ()
                    {
      StringTable<List<PropertyValue>> propertiesSend = new StringTable<List<PropertyValue>> ();
      int columnCount = columns.Count;
      for (int i = 0, contactIndex = 0; i < columnCount; i++) {
          if (columns.Type (i) == InputFields.ColumnType.ContactProperty) {
          InputFields.Property propertyDetails = columns.ContactProperty (contactIndex);
          // A null result is taken to mean this ID has no list yet.
          List<PropertyValue> propertyList = propertiesSend [propertyDetails.propertyID];
          if (propertyList == null) {
            propertyList = new List<PropertyValue> ();
            propertiesSend.Add (propertyDetails.propertyID, propertyList);
          }
          PropertyValue propertyValue = new PropertyValue ();
          propertyValue.value = fields [i].Length < 1 ? null : fields [i];
          if (propertyValue.value != null) {
            propertyValue.description = propertyDetails.description;
            propertyList.Add (propertyValue);
          }
          contactIndex++;
        }
      }
      List<SetProperty> properties = new List<SetProperty> ();
      foreach (var prop in propertiesSend) {
        SetProperty p = new SetProperty ();
        p.propertyID = prop.Key;
        p.value = prop.Value.ToArray ();
        properties.Add (p);
      }
      return (properties.ToArray ());
    }


    public string AgentEmailNote {
      get {
                    return GetColumn (InputFields.ColumnType.AgentEmailNote);
              }
    }
    public string AgentEmailAddRef {
      get {
                    return GetColumn (InputFields.ColumnType.AgentEmailAddRef);
              }
    }

            /// <summary>
            /// Builds interaction properties the same way GetContactProperties builds contact ones,
            /// counting only interaction-property columns.
            /// </summary>
            public SetProperty[] GetInteractionProperties ()
                    {
      StringTable<List<PropertyValue>> propertiesSend = new StringTable<List<PropertyValue>> ();
      int columnCount = columns.Count;
      for (int i = 0, interIndex = 0; i < columnCount; i++) {
      if (columns.Type (i) == InputFields.ColumnType.InteractionProperty) {
          InputFields.Property propertyDetails = columns.InteractionProperty (interIndex);
          List<PropertyValue> propertyList = propertiesSend [propertyDetails.propertyID];
          if (propertyList == null) {
            propertyList = new List<PropertyValue> ();
            propertiesSend.Add (propertyDetails.propertyID, propertyList);
          }
          PropertyValue propertyValue = new PropertyValue ();
          propertyValue.value = fields [i].Length < 1 ? null : fields [i];
          if (propertyValue.value != null) {
            propertyValue.description = propertyDetails.description;
            propertyList.Add (propertyValue);
          }
          interIndex++;
        }
      }
      List<SetProperty> properties = new List<SetProperty> ();
      foreach (var prop in propertiesSend) {
        SetProperty p = new SetProperty ();
        p.propertyID = prop.Key;
        p.value = prop.Value.ToArray ();
        properties.Add (p);
      }
      return (properties.ToArray ());
    }

            public string Label
            {
                get
                {
                    return "Line " + number + ": ";
                }
            }

            public string ImportIServiceID {
              get {
                    return GetColumn (InputFields.ColumnType.ImportIServiceID);
              }
            }

            public string ImportInteractionID {
              get {
                    return GetColumn (InputFields.ColumnType.ImportInteractionID);
              }
            }

            public string ImportMailboxName {
              get {
                    return GetColumn (InputFields.ColumnType.ImportMailboxName);
              }
            }

            public string ImportSubject {
              get {
                    return GetColumn (InputFields.ColumnType.ImportSubject);
              }
            }

            public string ImportTimeStamp {
              get {
                    return GetColumn (InputFields.ColumnType.ImportTimeStamp);
              }
            }

            public string ImportBodyPlain {
              get {
                    return GetColumn (InputFields.ColumnType.ImportBodyPlain);
              }
            }

            public string ImportBodyReply {
              get {
                    return GetColumn (InputFields.ColumnType.ImportBodyReply);
              }
            }

            public string ImportContactID {
              get {
                    return GetColumn (InputFields.ColumnType.ImportContactID);
              }
            }

            public string ImportEmailAddress {
              get {
                    return GetColumn (InputFields.ColumnType.AgentEmailToAddress);
              }
            }

            public string ImportAgentID {
              get {
                    return GetColumn (InputFields.ColumnType.ImportAgentID);
              }
            }

	    public int LineNumber {
	      get {
		return number;
		}
	      }

            public string ContactSearchFieldID {
              get {
                return columns.ContactProperty (0).propertyID;
              }
            }

            /// <summary>
            /// Reads the field of the first contact-property column. It is trimmed only when that
            /// property's ID is exactly "login", compared case-sensitively.
            /// </summary>
            public string ContactSearchValue {
              get {
                string value = fields [columns.FirstContactPropertyFieldIndex];
                if (string.Compare (columns.ContactProperty (0).propertyID, "login") == 0) {
                  value = value.Trim ();
                }
                return value;
              }
            }

            /// <summary>
            /// The first column of the requested type wins. null means no such column exists, as
            /// opposed to "" for an empty field.
            /// </summary>
            private string GetColumn (InputFields.ColumnType type)
                    {
              int columnCount = columns.Count;
              for (int i = 0; i < columnCount; i++) {
                if (columns.Type (i) == type) {
                  return fields [i];
                }
              }
              return null;
            }

	    /// <summary>
	    /// Copies each form field from the column index recorded for its name, overwriting any
	    /// value already in inputs.
	    /// </summary>
	    public void GetFormValues (StringTable<string> inputs)
	    {
	      foreach (string name in columns.formFieldLocation.Keys) {
		int inIndex = columns.formFieldLocation [name];
		inputs [name] = fields [inIndex];
	      }
	    }
	}
    }

}

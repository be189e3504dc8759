using System;
using System.Data.SqlClient;
using System.Collections.Generic;

namespace SolriVan.Shared
{
	//
	// Managed error reporting and tracing.
	//
	public class Report
	{
		private Context					context = null;

		// Stack helpers.
		private static System.Collections.ArrayList stack = new System.Collections.ArrayList();

		//
		// Private class.
		//
		private class Message
		{
			//
			// Message type.
			//
			public enum Type 
			{ 
				Trace = 0, 
				Error = 1 
			}
			
			//
			// Object data.
			//
			public string			message = null;
			/// <summary>
			/// Child report for a deeper call; Display indents it under this message.
			/// </summary>
			public Report			details = null; // Subreport described by message
			public Type             type;

			//
			// Constructors.
			//
			public Message(Type type)
			{
				this.type = type;
			}

			//
			// Display report in a nice format.
			//
			// 
			public string Display(string prefix, bool hasSibling) 
			{
				string s = "";
			
				// Each message starts with a tag line; further lines of a multi-line message are
				// indented to line up under the branch.
				string typeTag = (type == Type.Error) ? "Error: " : "Trace: ";

				s += String.Format("{0}+-{1}", prefix, typeTag);
			
				if (message != null)
				{
					int pos = 0;
					string line = Text.GetNextLine(message, ref pos);

					s += String.Format("{0}\r\n", line);

					line = Text.GetNextLine(message, ref pos);

					while (line != null)
					{
						// A "| " prefix continues the tree bar while later siblings follow; two
						// spaces end it.
						s += String.Format("{0}{1}{2}\r\n", prefix, (hasSibling ? "| " : "  "), line);
						line = Text.GetNextLine(message, ref pos);
					}
				}
				else 
				{
					s += "\r\n";
				}
			
				if (details != null) 
				{
					// Details always draw with a bar because they hang below this message's
					// branch.
					string detStr = details.Display(prefix + (hasSibling ? "| " : "  "), true);
					s += detStr;
				
				}

				return s;
			}
		};

		//
		// Object data.
		//
		private List<Message> messages = new List<Message>();
		private string lastDescriptionValue = null; // The last function description output
		private Context lastDescriptionContext = null; // The the context to which the last output belongs
		public bool isDeadlockError; // Set when a database deadlock exception was reported

		//
		// Create a report.
		//
		public static Report CreateReport(Context context)
		{
			if (context == null)
				return null;
			
			return new Report(context);
		}
		
		//
		// Get report context (where the function started).
		//
		public Context BaseContext() 
		{
			return context;
		}

		//
		// Remove all messages from a Report
		//
		public void ClearMessages() 
		{
			messages.Clear();
		}
		
		//
		// Check if a report has error conditions.
		//
		public bool HasError() 
		{
			return Has(Message.Type.Error);
		}

		//
		// Check if a report has a message with same type
		// or greater.
		//
		private bool Has(Message.Type typeOrGreater) 
		{
			foreach(Message message in messages) 
			{
				// Relies on the enum order Trace = 0 below Error = 1, so an error anywhere counts.
				if (message.type >= typeOrGreater)
					return true;
			}

			return false;
		}


		//
		// Display a report in human-readable format.
		//
		public string Display()
		{
			return Display("", false);
		}

		// Recursive
		internal string Display(string prefix, bool isChild)
		{
			if (messages.Count < 1)
				return "";
			
			// Root reports print their header unindented; children get a "+-" branch marker.
			string s = String.Format("{0}{1}In: {2}\r\n", prefix, (isChild ? "+-" : ""), context.functionName);

			for (int i = 0; i < messages.Count-1; i++) 
			{
				Message message = messages[i];
				s += message.Display(prefix + (isChild ? "  " : ""), true);
			}
			
			// The last message draws with no trailing bar so the tree branch closes.
			s += messages[messages.Count-1].Display(prefix + (isChild ? "  " : ""), false);
			
			return s;
		}



		//
		// For tracing.
		//
		public void Trace(Context context, string messageFormat, params object[] messageParams) 
		{
			string description;

			try {
				description = string.Format(messageFormat, messageParams);
			}
			catch {
				description = messageFormat;
			}
			
			// Output the context description, if it differs from the last output context description
			string contextDescription = context.UserDescription();
			// The context description is written only when it differs from the last one, so
			// repeated calls from one context do not repeat it.
			if(contextDescription.Length > 0) 
			{
				if(context != lastDescriptionContext || !Compare.Comp(contextDescription, lastDescriptionValue)) 
				{
					AddMessage(context, contextDescription, Message.Type.Trace);
					lastDescriptionValue = contextDescription;
					lastDescriptionContext = context;
				}
			}

			AddMessage(context, description, Message.Type.Trace);
		}

		//
		// For tracing.
		//
		public void Trace(Context context, Exception e, string messageFormat, params object[] messageParams) 
		{
			string description;

			try {
				description = string.Format(messageFormat, messageParams);
				// Formats the exception's ToString, which already holds the message, and then
				// appends the message again.
				description = string.Format("{0}: {1}: {2}", description, e, e.Message);
			}
			catch {
				description = messageFormat;
			}
			
			// Output the context description, if it differs from the last output context description
			string contextDescription = context.UserDescription();
			if(contextDescription.Length > 0) 
			{
				if(context != lastDescriptionContext || !Compare.Comp(contextDescription, lastDescriptionValue)) 
				{
					AddMessage(context, contextDescription, Message.Type.Trace);
					lastDescriptionValue = contextDescription;
					lastDescriptionContext = context;
				}
			}

			AddMessage(context, description, Message.Type.Trace);
		}

		//
		// For debugging.
		//
		private void Break() 
		{
			if (!System.Diagnostics.Debugger.IsAttached)
				return;

			System.Diagnostics.Debugger.Break();
		}

		//
		// Report an error. Always returns false.
		//
		public bool Error(Context context, string messageFormat, params object[] messageParams) 
		{
			string description;

			try {
				description = string.Format(messageFormat, messageParams);
			}
			catch {
				description = messageFormat;
			}
			
			// Output the context description, if it differs from the last output context description
			string contextDescription = context.UserDescription();
			if(contextDescription.Length > 0) 
			{
				if(context != lastDescriptionContext || !Compare.Comp(contextDescription, lastDescriptionValue)) 
				{
					AddMessage(context, contextDescription, Message.Type.Trace);
					lastDescriptionValue = contextDescription;
					lastDescriptionContext = context;
				}
			}

			AddMessage(context, description, Message.Type.Error);

			// Stops in the debugger at every error when one is attached.
			if (System.Diagnostics.Debugger.IsAttached)
				System.Diagnostics.Debugger.Break();

			return false;
		}

		//
		// Report an exception. Always returns false.
		//
		public bool Error(Context context, Exception e) 
		{
			return Error(context, e, "Exception");
		}

		//
		// Report an exception with a message. Always returns false.
		//
		public bool Error(Context context, Exception e, string messageFormat, params object[] messageParams) 
		{
			string description;

			try {
				description = string.Format(messageFormat, messageParams);
				description = string.Format("{0}: {1}: {2}", description, e, e.Message);

				// SQL Server deadlock victim.
				SqlException sqlException = e as SqlException;
				// SQL Server error number 1205 marks this session as the deadlock victim;
				// HaveDeadlockError reads it.
				if (sqlException != null && sqlException.Number == 1205)
					isDeadlockError = true;
			}
			catch {
				// If formatting fails, the exception text is dropped and only the raw format
				// string is kept.
				description = messageFormat;
			}
			
			// Output the context description, if it differs from the last output context description
			string contextDescription = context.UserDescription();
			if(contextDescription.Length > 0) 
			{
				if(context != lastDescriptionContext || !Compare.Comp(contextDescription, lastDescriptionValue)) 
				{
					AddMessage(context, contextDescription, Message.Type.Trace);
					lastDescriptionValue = contextDescription;
					lastDescriptionContext = context;
				}
			}

			AddMessage(context, description, Message.Type.Error);

			if (System.Diagnostics.Debugger.IsAttached)
				System.Diagnostics.Debugger.Break();

			return false;
		}

		private Report(Context context)
		{
			this.context = context;
		}


		//
		// Add a text message to the report and
		// auto-create subreports for invoked
		// methods.
		//
		private void AddMessage(Context context, string messageText, Message.Type type) 
		{
			try {
			
				// FindReport builds any missing subreports between this report's context and the
				// given one.
				Report report = FindReport(context, type);
			
				Message message = report.NewMessage(type);
				message.message = messageText;
			}
			catch {
			}			
		}

		//
		// Add a message and return a pointer to it.
		//
		private Message NewMessage(Message.Type type) 
		{
			Message message = new Message(type);

			messages.Add(message);
			
			return message;
		}


		//
		// Add a text message AND a detailed subreport.
		//
		// The subreport will be absorbed by this report and messageDetails
		// is replaced by a new, empty report for the same context.
		//
		private void AddMessage (Context context, ref Report messageDetails, string messageText, Message.Type type) 
		{
			try {
				Report report = FindReport(context, type);
			
				Message message = report.NewMessage(type);
				message.message = messageText;
				message.details = messageDetails;

				// Exchange subreport for a new one.
				messageDetails = new Report(messageDetails.context);
			}
			catch {
			}			
		}

		// Backtrack from child until parent is reached and fill stack
		// with one context for each step, outermost first.
		private void MakeStack(Context parent, Context child)
		{
			// Parent is compared by reference; a child chain that never reaches it is filled back
			// to the root caller.
			if(parent == child) //Found boundry of calling context
				return;
			
			if(child.caller == null) //We fell off the back edge
			{
				stack.Add(child);
				return;
			}

			MakeStack(parent, child.caller);
			stack.Add(child);
		}

		// Return the report where a message should be added.
		// Create entries between invoking context and receiving context.
		private Report FindReport(Context context, Message.Type newMessageType) 
		{
			stack.Clear();
			// With stack holding the contexts from the outermost down, each entry picks or creates
			// one nesting level.
			MakeStack(this.context, context);

			Report report = this;

			foreach(Context nested in stack)
			{
				Message message = (report.messages.Count > 0) ? report.messages[report.messages.Count-1] : null;

				// Trace some levels deeper in nested functions?
				if (message == null || message.details == null || message.details.context != nested)
				{
					message = new Message(newMessageType);
					report.messages.Add(message);
					report = message.details = CreateReport(nested);
				}
				else 
				{
					// An error deeper down raises the enclosing message to Error, so HasError at
					// the top sees it.
					if(message.type < newMessageType)
						message.type = newMessageType;
					report = message.details;
				}
			}

			return report;
		}
	}
}

using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace SolriVan.Shared
{
	//
	// Call context: one per method call, chained to the caller. Carries the database connection and
	// tenant down the call chain and names the function for the error Report tree.
	//
	public class Context
	{
		public Context					caller = null;
		public string					functionName = null;
		public string					descriptionCode = null;	// What the user asked for, e.g. "Contact 12"
		public Database.Connection		connection = null;		// Inherited from caller
		public iService.Objects.Tenant	tenant = null;			// Inherited from caller
		public bool						doingSetup = false;		// Inherited from caller

		//
		// Context without caller; used to compute names in static initializers.
		//
		public Context()
		{
		}

		//
		// Context for a call. A null name is computed from the calling method once and stored back
		// in the caller's static name field.
		//
		[MethodImpl(MethodImplOptions.NoInlining)]
		public Context(Context caller, ref string name, string descriptionCode = null)
		{
			if (name == null)
			{
				System.Reflection.MethodBase method = new StackFrame(1).GetMethod();
				name = method == null ? "" : Name(method.DeclaringType, method.Name);
			}
			this.caller = caller;
			this.functionName = name;
			this.descriptionCode = descriptionCode;
			if (caller != null)
			{
				this.connection = caller.connection;
				this.tenant = caller.tenant;
				this.doingSetup = caller.doingSetup;
			}
		}

		//
		// Full name of a method for traces: "Namespace.Class.Method".
		//
		public static string Name(Type type, string method)
		{
			return type == null ? method : type.FullName.Replace('+', '.') + "." + method;
		}

		//
		// Name of a subroutine of the class whose code calls this (static initializers).
		//
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string Subroutine(string name)
		{
			System.Reflection.MethodBase method = new StackFrame(1).GetMethod();
			return Name(method == null ? null : method.DeclaringType, name);
		}

		//
		// The outermost context of the call chain.
		//
		public Context GetRoot()
		{
			Context root = this;
			while (root.caller != null)
				root = root.caller;
			return root;
		}

		//
		// The descriptions along the call chain, outermost first, e.g. "Form 3: Register".
		// Never null.
		//
		public string UserDescription()
		{
			string description = caller == null ? "" : caller.UserDescription();
			if (string.IsNullOrEmpty(descriptionCode))
				return description;
			return description.Length > 0 ? description + ": " + descriptionCode : descriptionCode;
		}
	}

	//
	// Adds a description to a context for the length of a using block.
	//
	public class SubContext : IDisposable
	{
		private Context context;
		private string oldDescriptionCode;

		public SubContext(Context context, string description)
		{
			this.context = context;
			this.oldDescriptionCode = context.descriptionCode;
			context.descriptionCode = string.IsNullOrEmpty(oldDescriptionCode) ? description : oldDescriptionCode + ": " + description;
		}

		public void Dispose()
		{
			context.descriptionCode = oldDescriptionCode;
		}
	}

	//
	// Method names for contexts, as Context.Name.
	//
	public static class Class
	{
		public static string Name(Type type, string method)
		{
			return Context.Name(type, method);
		}
	}
}

/*
 * Holds the per-call state that a web service method works against, and the typed result it sends
 * back. ServiceResult carries the tenant, calling agent, access rights and data scope that checks
 * read. ServiceResultImpl adds a Result object, created on construction, and reaches its public
 * fields named errors and errorDetails by reflection. Any Result type that declares those fields
 * as List<string> therefore gets error recording, clearing and re-initialization without a shared
 * base class. Clean walks the result by attributes and rewrites the strings marked for it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Web.Script.Serialization;
using SolriVan.Shared;
using SolriVan.Shared.iService.Objects;
using SolriVan.Shared.iService.Objects.FormMaker;
using static SolriVan.Shared.iService.Objects.AccessRights;

namespace SolriVan.iService.WebService.Services
{
	public class ServiceResult
	{
		public Tenant tenant;
		public string websiteID;
		public Contact callingAgent;
		public Right.List accessRights;
		public Block scope = new Block(null);

		/// <summary>
		/// Hook with an empty body here; subclasses may override it to react to a user error
		/// message.
		/// </summary>
		public virtual void GotUserError(string message)
		{
		}
	}

	public class ServiceResultImpl<Result> : ServiceResult, IWebServiceResult
		where Result : class, new()
	{
		public Result result;

		public ServiceResultImpl()
		{
			result = new Result();
		}

		public virtual bool Initialize(bool fromUserError, IError ierror, Context caller)
		{
			// A Result type marked NoInitializeOnUserError keeps its contents after a user error
			// instead of being rebuilt.
			if (fromUserError && (typeof(Result).GetCustomAttributes(typeof(NoInitializeOnUserErrorAttribute), true).Length > 0))
				return true;

			// The errors and errorDetails lists are read out before the reset and put back into
			// the new instance, so messages survive while every other field returns to its
			// default; e.g. a BoolWithErrorsResult with success true and one error comes back with
			// success false and that same error list.
			List<string> errors = null;
			FieldInfo errorList = typeof(Result).GetField("errors");
			bool hasErrors = ((errorList != null) && (errorList.FieldType == typeof(List<string>)));
			if (hasErrors)
				errors = errorList.GetValue(result) as List<string>;

			List<string> errorsInfo = null;
			FieldInfo errorInfoList = typeof(Result).GetField("errorDetails");
			bool hasErrorsInfo = ((errorInfoList != null) && (errorInfoList.FieldType == typeof(List<string>)));
			if (hasErrorsInfo)
				errorsInfo = errorInfoList.GetValue(result) as List<string>;

			// create new result
			result = new Result();

			// copy back errors
			if (hasErrors)
				errorList.SetValue(result, errors);

			if (hasErrorsInfo)
				errorInfoList.SetValue(result, errorsInfo);

			// No path here reports failure; the method returns true in every case.
			return true;
		}

		public void Clean()
		{
			Clean(this.result);
		}

		void Clean(object data)
		{
			// Value types are skipped, and so is any class not marked CleanThisClass, so only
			// opted-in objects are rewritten.
			if (!data.GetType().IsClass)
				return;

			if (data.GetType().GetCustomAttributes(typeof(CleanThisClassAttribute), true).Length < 1)
				return;

			foreach (FieldInfo fi in data.GetType().GetFields())
			{
				// Fields marked CleanThisList are enumerated and each element is cleaned
				// recursively, which reaches nested marked classes.
				if (fi.GetCustomAttributes(typeof(CleanThisListAttribute), false).Length > 0)
				{
					foreach (object item in (fi.GetValue(data) as System.Collections.IEnumerable))
						Clean(item);
				}
				else if (fi.GetCustomAttributes(typeof(CleanThisStringAttribute), false).Length > 0)
				{
					string s = ((string)fi.GetValue(data));

					// Strings from fields marked CleanThisString pass through String.Clean, and
					// the returned value is written back into the object.
					s = String.Clean(s);

					fi.SetValue(data, s);
				}
			}
		}

		public void AddResultError(Context context, string messageFormat, params object[] messageParams)
		{
			// Any failure while recording is swallowed, so adding an error never throws to the
			// caller.
			try
			{
				FieldInfo fi1 = typeof(Result).GetField("errors");

				if ((fi1 != null) && (fi1.FieldType == typeof(List<string>)))
				{
					List<string> errors = fi1.GetValue(this.result) as List<string>;

					if (errors != null)
					{
						string message;

						try
						{
							// If the format and parameters don't match, e.g. "{1}" with only one
							// parameter, string.Format throws and the raw format text is stored
							// instead.
							message = string.Format(messageFormat, messageParams);
						}
						catch
						{
							message = messageFormat;
						}

						errors.Add(message);
					}
				}

				// The detail entry is added independently of the errors list: one JSON-serialized
				// UserErrorDetails per call, holding the context's user description.
				FieldInfo fi2 = typeof(Result).GetField("errorDetails");

				if ((fi2 != null) && (fi2.FieldType == typeof(List<string>)))
				{
					List<string> errors = fi2.GetValue(this.result) as List<string>;

					if (errors != null)
					{
						UserErrorDetails detail = new UserErrorDetails();

						detail.description = context.UserDescription();

						string error = new JavaScriptSerializer().Serialize(detail);

						errors.Add(error);
					}
				}

			}
			catch
			{
			}
		}

		public void ClearResultErrors()
		{
			// Only errors is cleared; errorDetails keeps its entries. A missing, wrongly typed or
			// null list is left as it is.
			try
			{
				FieldInfo fi = typeof(Result).GetField("errors");

				if (fi == null)
					return;

				if (fi.FieldType != typeof(List<string>))
					return;

				var errors = fi.GetValue(this.result) as List<string>;

				if (errors == null)
					return;

				errors.Clear();
			}
			catch
			{
			}
		}
	}

	/// <summary>
	/// Result shape whose errors list starts empty, so AddResultError can record into it; it has no
	/// errorDetails field, so no detail entries are kept.
	/// </summary>
	public class BoolWithErrorsResult
	{
		public bool success;
		public string result;
		public List<string> errors = new List<string>();
	}
}

using System;
using System.Reflection;
using System.Collections.Generic;

namespace SolriVan.Shared
{
	//
	// A collection
	// of reflection utility functions.
	//
	public static class Reflection
	{
		//
		// Helper to get all static object pointers as instances of a class type.
		//

		static public List<Type> GetStaticObjects<Type>(System.Type fromContainer) 
		{
			// The generic parameter named Type shadows System.Type, so only values whose runtime
			// type is assignable to it are collected; fields holding null or another type are
			// skipped.
			List<Type> returnList = new List<Type>();

			// GetFields with no flags returns public fields only, so private statics are never
			// collected.
			FieldInfo []infos = fromContainer.GetFields();

			foreach(FieldInfo info in infos)
			{
				// The container is a System.Type, so only static fields can be read;
				// GetValue(null) would throw on an instance field.
				if ((info.Attributes & FieldAttributes.Static) != 0)
				{
					System.Type classType = info.FieldType; // Description of field
					
					object value = info.GetValue(null); // Evaluation of field
					
					if (value is Type)
					{
						returnList.Add((Type)value);
					}
				}
			}

			return returnList;
		}

        //
		// Helper to get all member object pointers as instances of a class type.
		//
		static public List<Type> GetMemberObjects<Type>(object fromObject)
		{
			List<Type> returnList = new List<Type>();

			FieldInfo []infos = fromObject.GetType().GetFields();

			foreach(FieldInfo info in infos)
			{
				// Only instance fields are read here; public statics are left to GetStaticObjects.
				if (0 == (info.Attributes & FieldAttributes.Static))
				{
					System.Type classType = info.FieldType; // Description of field
					
					object value = info.GetValue(fromObject); // Evaluation of field
					
					if (value is Type)
					{
						returnList.Add((Type)value);
					}
				}
			}

			return returnList;
		}

		//
		// Clear all unintialised parts of an object by making a new
		// default instance and copying its members into the supplied
		// object.
		//
		static public bool Clear <T> (T obj) where T : class
		{
			// Any reflection failure, including a read-only field or a throwing constructor, ends
			// in the false return below.
			try {
				// Look for default constructor.
				ConstructorInfo constructor = typeof(T).GetConstructor(System.Type.EmptyTypes);

				if (constructor == null)
					return false;

				// Invoke default constructor.
				T newInstance = (T)constructor.Invoke(null);

				if (newInstance == null)
					return false;
				
				// Copy all fields from new instance to supplied object.
                System.Reflection.FieldInfo[] fields = typeof(T).GetFields();

				foreach(var field in fields) 
				{
					var value = field.GetValue(newInstance);
					field.SetValue(obj, value);
				}

				return true; // OK, no errors.
			}
			catch { 
			}
			
			return false; // Some error, eg. no default constructor.
		}
	
		//
		// Downcast an object of any type that is a subclass of T
		// to T. This will convert (a pointer to) any derived class
		// into a valid instance of T. Anything extra will be lost
		// in the process, but T will be completely intialised.
		//
		static public T Downcast <T> (object obj) where T : class 
		{
			// Fields of T are read from obj, so obj must be a T or a subclass of it; otherwise
			// GetValue throws and null is returned.
			try {
				System.Type		tType = typeof(T);
				ConstructorInfo constructor = tType.GetConstructor(System.Type.EmptyTypes);

				if (constructor == null) 	// No default constructor?
					return null; 			// Error.
				
				T newInstance = (T)constructor.Invoke(null); // New instance of T with default
				
				if (newInstance == null)
					return null; // Error.

				// Copy all fields from supplied object to new instance.
				FieldInfo[] fields = tType.GetFields();

				foreach(var field in fields) 
				{
					var value = field.GetValue(obj);
					field.SetValue(newInstance, value);
				}

				return newInstance;	// OK, no errors.
			}
			catch 
			{
				return null; 		// Error in reflection.
			}
		}

		//
		// Helper to invoke a member on an object.
		//
		static public bool MethodInvoke<TResult>(object onObject, string methodName, ref TResult result, IError ierror, Context caller)
		{
			// The name field passed by ref is never assigned here, so the context receives null as
			// its method name.
			Context context = new Context(caller, ref nameMethodInvokeTResult);
			
			try {
				// This method works if we have access to the object data type.

				// Get the member method.
				MethodInfo mi = onObject.GetType().GetMethod(methodName, new Type[] { });
				
				if (mi == null)
					return ierror.InternalError(context, "No member found with name: {0}", methodName);
				
				// The return type must match TResult exactly; a method returning a subclass or an
				// interface implementation is rejected.
				if (!mi.ReturnType.Equals(typeof(TResult)))
					return ierror.InternalError(context, "Method returns '{0}', but we were expecting '{1}'.", mi.ReturnType.FullName, typeof(TResult).FullName);

				// Invoke method.
				result = (TResult)mi.Invoke(onObject, null);
				
				// Done.
				return true;
			} catch(Exception e) {
				// Exceptions thrown by the invoked method arrive wrapped in
				// TargetInvocationException.
				return ierror.ExceptionError(context, e);
			}
		}


		//
		// Helper to invoke a member on an object.
		//
		static public bool MethodInvoke<TParam,TResult>(object onObject, string methodName, TParam parameter, ref TResult result, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameMethodInvokeTParamTResult);
			
			try {
				// This method works if we have access to the object data type.

				// Get the member method.
				MethodInfo mi = onObject.GetType().GetMethod(methodName, new Type[] { typeof(TParam) });
				
				if (mi == null)
					return ierror.InternalError(context, "No member found with name: {0}", methodName);
				
				if (!mi.ReturnType.Equals(typeof(TResult)))
					return ierror.InternalError(context, "Method returns '{0}', but we were expecting '{1}'.", mi.ReturnType.FullName, typeof(TResult).FullName);
				
				// Get method parameters.
				object[] parameters = new object[] { parameter };

				// Invoke method.
				result = (TResult)mi.Invoke(onObject, parameters );
				
				// Done.
				return true;
			} catch(Exception e) {
				return ierror.ExceptionError(context, e);
			}
		}


		//
		// Helper to invoke a member on an object.
		//
		static public bool MethodInvoke<TParam0, TParam1,TResult>(object onObject, string methodName, TParam0 param0, TParam1 param1, ref TResult result, IError ierror, Context caller)
		{
			Context context = new Context(caller, ref nameMethodInvokeTParam0TParam1TResult);
			
			try {
				// This method works if we have access to the object data type.

				// Get the member method.
				MethodInfo mi = onObject.GetType().GetMethod(methodName, new Type[] { typeof(TParam0), typeof(TParam1) });
				
				if (mi == null)
					return ierror.InternalError(context, "No member found with name: {0}", methodName);
				
				if (!mi.ReturnType.Equals(typeof(TResult)))
					return ierror.InternalError(context, "Method returns '{0}', but we were expecting '{1}'.", mi.ReturnType.FullName, typeof(TResult).FullName);
				
				// Get method parameters.
				object[] parameters = new object[] { param0, param1 };

				// Invoke method.
				result = (TResult)mi.Invoke(onObject, parameters );
				
				// Done.
				return true;
			} catch(Exception e) {
				return ierror.ExceptionError(context, e);
			}
		}

		//
		// Safe parse/convert from a string to an enum type.
		//
		static public Enum ParseEnum <Enum> (string valueString) where Enum : struct {
			try {
				// Null or empty input gives the enum default, normally the member with value zero,
				// without calling Parse.
				if (valueString == null || valueString.Length < 1)
					return default(Enum);

				// Parsing ignores case and also accepts numeric strings, even numbers that match
				// no defined member.
				return (Enum)System.Enum.Parse(typeof(Enum), valueString, true);
			}
			catch {
				return default(Enum);
			}
		}
		
		//
		// Safe parse/convert from a string to an enum type.
		//
		static public bool TryParseEnum <Enum> (string valueString, ref Enum value) where Enum : struct {
			try {
				// On false, value is left exactly as the caller passed it.
				if (valueString == null || valueString.Length < 1)
					return false;

				value = (Enum)System.Enum.Parse(typeof(Enum), valueString, true);
				return true;
			}
			catch {
				return false;
			}
		}

		//
		// Local method names.
		//
		static private string nameMethodInvokeTResult;
		static private string nameMethodInvokeTParamTResult;
		static private string nameMethodInvokeTParam0TParam1TResult;
    }
}

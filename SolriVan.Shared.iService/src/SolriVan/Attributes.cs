using System;

namespace SolriVan
{
	//
	// Marks for the web service's result cleaning (009 ServiceResult.Clean/Initialize): which
	// classes are walked, which of their list fields are walked and which string fields are cleaned.
	//
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
	public class CleanThisClassAttribute : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public class CleanThisListAttribute : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public class CleanThisStringAttribute : Attribute
	{
	}

	//
	// A result class that keeps its partial content after a user error.
	//
	[AttributeUsage(AttributeTargets.Class)]
	public class NoInitializeOnUserErrorAttribute : Attribute
	{
	}
}

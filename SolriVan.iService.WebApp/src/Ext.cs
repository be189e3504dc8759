/*
 * Extension methods give strings, items, lists and arrays a fluent call style, and most of them
 * only forward to shared helpers. KV and Array build service key/value pairs and arrays of them
 * directly. Util.Strings returns its params array unchanged.
 */
using System;
using System.Collections.Generic;
using SampleProxy.iService;

namespace SolriVan.iService.WebApp
{
	public static class Ext
	{
		public static KeyValueOfString KV(this string key, string value)
		{
			return new KeyValueOfString { key = key, Value = value };
		}
		public static KeyValueOfString[] Array(this KeyValueOfString first, params KeyValueOfString[] others)
		{
			// Slot 0 holds first and the others follow in order, so a.Array(b, c) gives [a, b, c];
			// with no others the result has length 1.
			var res = new KeyValueOfString[others.Length + 1];
			res[0] = first;
			others.CopyTo(res, 1);
			return res;
		}
		public static void FormatLine(this System.Text.StringBuilder html, string line, params object[] parameters)
		{
			PageObject.PageObject.FormatLine(html, line, parameters);
		}
		public static T ParseEnum<T>(this string valueString) where T : struct
		{
			return SolriVan.Shared.Reflection.ParseEnum<T>(valueString);
		}
		public static List<T> Make<T>(this T item)
		{
			return Sample.Array.Make<T>(item);
		}
		public static void AddIf<T>(this List<T> list, T item, bool condition)
		{
			Sample.Array.AddIf<T>(list, item, condition);
		}
		public static string[] AddIfNotPresent(this string[] array, string value)
		{
			return Sample.Array.AddIfNotPresent(array, value);
		}
		public static string HtmlEncodeInsertSpaces(this string text)
		{
			return SolriVan.Shared.Text.HtmlEncodeInsertSpaces(text);
		}
	}
	public static class Util
	{
		public static string[] Strings(params string[] strings)
		{
			return strings;
		}
	}
}

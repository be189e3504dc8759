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
			// Copies the first item and then the others into one array. For example, first plus 2
			// others gives a length of 3.
			var res = new KeyValueOfString[others.Length + 1];
			res[0] = first;
			others.CopyTo(res, 1);
			return res;
		}
	}
}

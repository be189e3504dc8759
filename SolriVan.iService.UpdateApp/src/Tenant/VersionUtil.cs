/*
 * Small helpers that return their params argument as a string array. They let call sites write a
 * list of column names, parameters or other strings inline, with the list labelled by what it
 * holds.
 */
using System;

using SolriVan.iService.UpdateApp.Actions;
using SolriVan.Shared.Database;
using static SolriVan.Shared.Database.Procedures;

using StringID = System.Int32;

namespace SolriVan.iService.UpdateApp.Tenant
{
    public class VersionUtil
    {
        /***********************************************************************/
        #region public
        /***********************************************************************/

        public static string[] Columns(params string[] names)
        {
            // Each helper returns the very array it receives, without copying it.
            return names;
        }

        public static string[] Parameters(params string[] parameters)
        {
            return parameters;
        }

        public static string[] Strings(params string[] strings)
        {
            return strings;
        }

        #endregion
        /***********************************************************************/
    }



}

using System;
using System.Data.SqlClient;



using Sample.GUI;

using StringID = System.Int32;

using SolriVan.Shared;
using SolriVan.Shared.Database;
using SolriVan.Shared.Database.Build;

namespace SolriVan.iService.UpdateApp.Actions
{
    /*******************************************************************************/
    #region Batched

    #endregion
    /*******************************************************************************/
    #region Procedures

    #endregion
    /*******************************************************************************/

}

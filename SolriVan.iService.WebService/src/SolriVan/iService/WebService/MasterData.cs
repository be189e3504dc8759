/*
 * Supplies the Master object through MasterLock: when testMaster is set, every lock returns that
 * shared instance, otherwise each lock builds a new Master. Dispose releases nothing.
 */
using System;

using Microsoft.SqlServer.Server;
using System.Data.SqlClient;
using System.Data.SqlTypes;

using SqlConnection = System.Data.SqlClient.SqlConnection;

namespace SolriVan.iService.WebService
{
	#pragma warning disable 1591

	public static class MasterData
	{
		public static Shared.iService.Objects.Master testMaster = null;

		public class MasterLock : IDisposable
		{
			public Shared.iService.Objects.Master master;

			public MasterLock()
			{
				if (testMaster != null)
				{
					master = testMaster;
				}
				else
				{
					master = new Shared.iService.Objects.Master();
				}
			}

			public void Dispose()
			{
			}
		}
	}
}

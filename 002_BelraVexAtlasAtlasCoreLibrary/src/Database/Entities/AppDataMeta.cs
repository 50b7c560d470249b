/*
 * Describes the single metadata record of the app database: a random GUID string id, a data mode,
 * and a data version that defaults to the app's internal version.
 */
using LinqToDB.Mapping;
using BelraVex.Atlas.AtlasCoreLibrary.Interfaces;
using BelraVex.Atlas.AtlasCoreLibrary.Types;
using System;

namespace BelraVex.Atlas.AtlasCoreLibrary.Database.Entities
{
	public class AppDataMeta : IDbIdEntity
	{
		public string Id { get; set; } = Guid.NewGuid().ToString();

		public AppDataMode Mode { get; set; }
		public int Version { get; set; } = AtlasConsts.AppInternalVersion;
	}
}

using LinqToDB;
using LinqToDB.Data;
using LinqToDB.Linq;
using LinqToDB.Mapping;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace BelraVex.Atlas.AtlasCoreLibrary.Database.Migrations
{
	public class MigrationV3 : MigrationBase
	{
		private bool warningsWasDeleted = false;
		private readonly IEnumerable<OldWarningAnalyzerType> _oldWarningAnalyzerTypeValues = Enum.GetValues<OldWarningAnalyzerType>();
		private const int AUTOSARAnalyzerTypeFlagValue = 128;

		[Table("warnings")]
		private class WarningDto
		{
			[Column("id_key")]
			public int Id { get; private set; }
			[Column("sast")]
			public string Sast { get; set; }
			[Column("analyzer_types")]
			public int AnalyzerTypes { get; set; }
		}

		public override int AppVersionOfMigration => 3;
		public override bool VACUUMNeeded => warningsWasDeleted;

		[Flags]
		private enum OldWarningAnalyzerType
		{
			Unknown = 1,
			Viva64 = 2,
			General = 4,
			Optimization = 8,
			CustomerSpecific = 16,
			MISRAC = 32,
			MISRACpp = 64,
			AUTOSAR = 128,
			OWASP = 256,
			CWE = 512,
			GOST = 1024,
			CERT = 2048,
		}

		[Flags]
		private enum NewWarningAnalyzerType
		{
			Unknown = 1,
			Viva64 = 2,
			General = 4,
			Optimization = 8,
			CustomerSpecific = 16,
			MISRAC2023 = 32,
			MISRAC2012 = 64,
			MISRACpp2023 = 128,
			MISRACpp2008 = 256,
			OWASP = 512,
			CWE = 1024,
			GOST = 2048,
			CERT = 4096,
		}

		//----- Helper functions to get list of 'OldWarningAnalyzerType' flags from integer value
		// The 'value' contains list of flags, decomposes it into flag bits
		// For example: 96(MISRAC + MISRACpp) => {32(MISRAC), 64(MISRACpp)}
		private IEnumerable<OldWarningAnalyzerType> GetActiveFlags(OldWarningAnalyzerType value)
		{
			foreach (OldWarningAnalyzerType mask in _oldWarningAnalyzerTypeValues)
				if ((value & mask) == mask)
					yield return mask;
		}
		private static bool TryParseToEnum(int value, out OldWarningAnalyzerType result)
		{
			if (Enum.IsDefined(typeof(OldWarningAnalyzerType), value))
			{
				result = (OldWarningAnalyzerType)value;
				return true;
			}
			result = default;
			return false;
		}
	}
}

/*
 * Moves analyzer flags from the old bit layout to the new one, in which the MISRA bits are split
 * by standard edition and the later bits move up. First it deletes warnings flagged AUTOSAR,
 * together with actions left without a warning. Then it rewrites every remaining warning's
 * analyzer_types bit mask and the keys of its sast JSON dictionary. The deletion has to come
 * first, because bit 128 means MISRACpp2023 in the new layout.
 */
using LinqToDB;
using LinqToDB.Async;
using LinqToDB.Data;
using LinqToDB.Linq;
using LinqToDB.Mapping;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BelraVex.Atlas.AtlasCoreLibrary.Database.Migrations
{
	public class MigrationV3 : MigrationBase
	{
		/// <summary>
		/// Set inside Migrate and read by VACUUMNeeded, so that property is only meaningful after
		/// Migrate has finished.
		/// </summary>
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

		public override async Task Migrate(DataConnectionTransaction transaction)
		{
			var connection = transaction.DataConnection;
			// The query is deferred, so the count and the delete below each run it against the
			// table.
			var autosarWarnings = connection.GetTable<WarningDto>().Where(w => (w.AnalyzerTypes & AUTOSARAnalyzerTypeFlagValue) != 0);
			if (await autosarWarnings.CountAsync() > 0)
			{
				await autosarWarnings.DeleteAsync();
				// Orphaned actions are matched through warnings.id, the GUID string that
				// MigrationV2 used to link them.
				await connection.SetCommand("DELETE FROM warning_actions WHERE warning NOT IN (SELECT id FROM warnings);").ExecuteAsync();
				warningsWasDeleted = true;
			}

			foreach (var warning in await connection.GetTable<WarningDto>().ToListAsync())
			{
				// Example: old 96 (MISRAC 32 plus MISRACpp 64) becomes MISRAC2012 64 plus
				// MISRACpp2008 256, which is 320. Old CWE 512 becomes 1024. Any AUTOSAR bit maps
				// to null and is dropped.
				var analyzerTypes = GetActiveFlags((OldWarningAnalyzerType)warning.AnalyzerTypes)
					.Select(ToNewAnalyzerType).Where(t => t != null).Aggregate(0, (types, t) => types | (int)t!);

				// An empty or missing sast value is written back as null.
				string? sast = null;
				if (!string.IsNullOrEmpty(warning.Sast))
				{
					var newSast = new Dictionary<string, List<string>>();
					// Keys may be numeric or names. "32" and "MISRAC" both become "MISRAC2012".
					// "AUTOSAR", combined values such as "96", and unknown keys are dropped.
					foreach (var (key, values) in JsonConvert.DeserializeObject<Dictionary<string, List<string>>>(warning.Sast) ?? [])
					{
						var parsed = int.TryParse(key, out var number)
							? TryParseToEnum(number, out var old)
							: Enum.TryParse(key, out old);
						if (parsed && ToNewAnalyzerType(old) is { } newType)
							newSast[newType.ToString()] = values;
					}
					sast = JsonConvert.SerializeObject(newSast);
				}

				// Each row is updated by its id_key, which WarningDto maps to Id.
				await connection.GetTable<WarningDto>().Where(w => w.Id == warning.Id)
					.Set(w => w.AnalyzerTypes, analyzerTypes)
					.Set(w => w.Sast, sast)
					.UpdateAsync();
			}
		}

		/// <summary>
		/// AUTOSAR has no counterpart; the old MISRA flags are the MISRA C 2012 and MISRA C++ 2008 ones; the rest keep their names.
		/// </summary>
		private static NewWarningAnalyzerType? ToNewAnalyzerType(OldWarningAnalyzerType old) => old switch
		{
			OldWarningAnalyzerType.AUTOSAR => null,
			OldWarningAnalyzerType.MISRAC => NewWarningAnalyzerType.MISRAC2012,
			OldWarningAnalyzerType.MISRACpp => NewWarningAnalyzerType.MISRACpp2008,
			_ => Enum.Parse<NewWarningAnalyzerType>(old.ToString())
		};

		//----- Helper functions to get list of 'OldWarningAnalyzerType' flags from integer value
		// The 'value' contains list of flags, decomposes it into flag bits
		// For example: 96(MISRAC + MISRACpp) => {32(MISRAC), 64(MISRACpp)}
		private IEnumerable<OldWarningAnalyzerType> GetActiveFlags(OldWarningAnalyzerType value)
		{
			// A mask counts only when all of its bits are set. Bits that match no old member are
			// silently lost.
			foreach (OldWarningAnalyzerType mask in _oldWarningAnalyzerTypeValues)
				if ((value & mask) == mask)
					yield return mask;
		}
		/// <summary>
		/// Accepts only values equal to a single declared member. Because no member is 0, the
		/// default result is never itself a valid flag.
		/// </summary>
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

/*
 * Holds the partial row from the warnings table that carries stored review state. MergeInto copies
 * that severity, status and action list onto an existing AtlasWarning.
 */
using LinqToDB.Mapping;
using BelraVex.Atlas.AtlasCommonLibrary;
using BelraVex.Atlas.AtlasCoreLibrary.Classes;
using BelraVex.Atlas.AtlasCoreLibrary.Types;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace BelraVex.Atlas.AtlasCoreLibrary.Database.Entities
{
	[Table("warnings")]
	public class AtlasDbWarningDto
	{
		[Column("id_key")]
		public int IdKey { get; set; }
		[Column("id", SkipOnEntityFetch = true)]
		public string Id { get; set; }
		[Column("severity")]
		public WarningSeverityType Severity { get; set; }
		[Column("status")]
		public WarningStatusType Status { get; set; }
		public List<WarningAction> Actions { get; set; }

		public void MergeInto(AtlasWarning warning)
		{
			// The current value and its Init counterpart both get the stored value, so the warning
			// starts with the two equal. Actions is assigned by reference.
			warning.Severity = warning.InitSeverity = Severity;
			warning.Status = warning.InitStatus = Status;
			warning.Actions = Actions;
		}
	}
}

/*
 * Maps between the in-memory AtlasWarning and its database row form. The constructor copies scalar
 * fields, turns file paths into normalized paths relative to a chosen directory, and stores the
 * projects, positions and SAST data as serialized strings. ToAtlasWarning reverses this: it copies
 * fields back, deserializes the string columns, and falls back to empty collections when nothing
 * can be read. Paths stay in their relative form on the way back; no source tree root is
 * reapplied.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LinqToDB.Mapping;
using System.ComponentModel.DataAnnotations;
using BelraVex.Atlas.AtlasCoreLibrary.Types;
using System.Linq.Expressions;
using BelraVex.Atlas.AtlasCommonLibrary;
using BelraVex.Atlas.AtlasCoreLibrary.Classes;
using BelraVex.Atlas.AtlasCoreLibrary.Interfaces;

namespace BelraVex.Atlas.AtlasCoreLibrary.Database.Entities
{
	public class AtlasDbWarning : IDbIdEntity
	{

		public AtlasDbWarning() { }
		/// <summary>
		/// A warning that already carries a database id keeps it, so saving it again targets the
		/// same row; otherwise a new GUID string is generated.
		/// </summary>
		public AtlasDbWarning(AtlasWarning warning, string sourceTreeRoot, string pathsRelativeTo, string? basePath = null)
		{
			Id = !string.IsNullOrEmpty(warning.DbId) ? warning.DbId : Guid.NewGuid().ToString();
			if (!warning.DbIdKey.Equals(0))
				IdKey = warning.DbIdKey;
			DefaultOrder = warning.DefaultOrder;
			Code = warning.Code;
			Favorite = warning.Favorite;
			Message = warning.Message;
			// Each path has the source tree root applied first, is then made relative to
			// pathsRelativeTo, and is finally normalized. When the warning has no path, FilePath
			// keeps its empty-string default.
			if (!string.IsNullOrEmpty(warning.FilePath))
				FilePath = AtlasUtils.NormalizePath(AtlasUtils.GetRelativePath(pathsRelativeTo,
					AtlasUtils.ApplySourceTreeRootToPath(warning.FilePath, sourceTreeRoot, basePath: basePath)));
			CodeNext = warning.CodeNext;
			CodePrev = warning.CodePrev;
			CodeCurrent = warning.CodeCurrent;
			Reflection = warning.Reflection;
			Status = warning.Status;
			Severity = warning.Severity;
			AnalyzerTypes = warning.AnalyzerTypes;
			// The list is shared with the source warning rather than copied, so the ForEach below
			// also stamps each action in the warning's own list with this row's Id.
			Actions = warning.Actions;
			Actions.ForEach(a => a.DbWarningId = Id);

			Projects = AtlasUtils.SerializeOrDefault(warning.Projects);
			// Each position's path goes through the same root, relative and normalize steps as
			// FilePath, while its line number is kept as it is.
			Positions = AtlasUtils.SerializeOrDefault(warning.Positions.Select(p => new AtlasWarningPosition(AtlasUtils.NormalizePath(AtlasUtils.GetRelativePath(pathsRelativeTo, AtlasUtils.ApplySourceTreeRootToPath(p.FilePath, sourceTreeRoot, basePath: basePath))), p.LineNumber)));
			SAST = AtlasUtils.SerializeOrDefault(warning.SASTValues);
			SCMAuthor = warning.SCMAuthor;
			SCMRevision = warning.SCMRevision;
			SCMDate = warning.SCMDate;
		}

		public AtlasWarning ToAtlasWarning()
		{
			var warning = new AtlasWarning
			{
				DbId = Id,
				DbIdKey = IdKey,
				DefaultOrder = DefaultOrder,
				Code = Code,
				Favorite = Favorite,
				Message = Message,
				FilePath = FilePath,
				CodeNext = CodeNext,
				CodePrev = CodePrev,
				CodeCurrent = CodeCurrent,
				Reflection = Reflection,
				Status = Status,
				Severity = Severity,
				AnalyzerTypes = AnalyzerTypes,
				Actions = Actions
			};

			// A null, empty or unreadable column becomes an empty collection, so callers never
			// receive null lists.
			warning.Projects = AtlasUtils.DeserializeOrDefault<List<string>>(Projects) ?? [];
			warning.Positions = AtlasUtils.DeserializeOrDefault<List<AtlasWarningPosition>>(Positions) ?? [];
			warning.SASTValues = AtlasUtils.DeserializeOrDefault<Dictionary<WarningAnalyzerType, List<string>>>(SAST) ?? [];
			warning.SCMAuthor = SCMAuthor;
			warning.SCMRevision = SCMRevision;
			warning.SCMDate = SCMDate;

			// This runs only after every field has been filled in, so it sees the values as they
			// were loaded.
			warning.SaveInitData();

			return warning;
		}

		public string Id { get; set; }
		public int IdKey { get; set; }
		public int DefaultOrder { get; set; }
		public string Code { get; set; }
		public bool Favorite { get; set; }
		public string Message { get; set; }
		public string FilePath { get; set; } = string.Empty;
		public uint CodeNext { get; set; }
		public uint CodePrev { get; set; }
		public uint CodeCurrent { get; set; }
		public bool Reflection { get; set; }
		public WarningStatusType Status { get; set; }
		public WarningSeverityType Severity { get; set; }
		public WarningAnalyzerType AnalyzerTypes { get; set; }
		public List<WarningAction> Actions { get; set; } = [];

		public string Projects { get; set; }
		public string Positions { get; set; }
		public string SAST { get; set; }

		public string SCMAuthor { get; set; }
		public string SCMRevision { get; set; }
		public DateTime? SCMDate { get; set; }
	}
}

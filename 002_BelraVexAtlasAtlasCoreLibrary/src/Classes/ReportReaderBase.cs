/*
 * Shared base for report readers. The non-generic part merges or splits converted warnings; the
 * generic part declares the parse-and-map steps each reader implements. Readers call Parse first
 * and pass its list to MapAsAtlas, which ends with GetUniqueWarnings.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BelraVex.Atlas.AtlasCommonLibrary;
using BelraVex.Atlas.AtlasCoreLibrary.Types;

namespace BelraVex.Atlas.AtlasCoreLibrary.Classes;

public class ReportReaderBase
{
	/// <summary>
	/// Groups warnings by primary-key hash and keeps the first of each group. The kept warning is
	/// changed in place, and the other group members are left out of the result.
	/// </summary>
	public static List<AtlasWarning> GetUniqueWarnings(List<AtlasWarning> warnings)
	{
		var maxOrder = warnings.Count > 0 ? warnings.Max(w => w.DefaultOrder) : 0;
		var uniqueWarnings = new List<AtlasWarning>();
		var warningGroups = warnings.GroupBy(w => w.GetPrimaryKeyHash(true));
		foreach (var warningGroup in warningGroups)
		{
			var groupWarnings = warningGroup.ToList();
			var unique = groupWarnings.First();
			uniqueWarnings.Add(unique);
			//Если у одного и того же предупрежденя указано несколько позиций, считаем как один и тот-же предупрежденеи
			if (unique.Positions.Count > 0)
			{
				for (var index = 1; index < groupWarnings.Count; index++)
				{
					// Project names from the discarded duplicates are added to the kept warning
					// without repeats.
					foreach (var project in groupWarnings[index].Projects)
					{
						if (!unique.Projects.Contains(project))
							unique.Projects.Add(project);
					}
				}

				continue;
			}

			//Если в одном предупреждении в нескольких проектах, то выносим их в разные предупреждения
			if (unique.Projects.Count > 1)
			{
				// Example: a warning with order 5 and projects A, B and C, when the highest order
				// is 10, keeps A, and copies for B and C get orders 11 and 12.
				for (var index = 1; index < unique.Projects.Count; index++)
				{
					var newWarning = unique.BaseCopy();
					newWarning.DefaultOrder = ++maxOrder;
					newWarning.Projects = [unique.Projects[index]];
					uniqueWarnings.Add(newWarning);
				}

				unique.Projects = [unique.Projects.First()];
			}
		}

		return uniqueWarnings;
	}
}

public abstract class ReportReaderBase<T> : ReportReaderBase where T : class
{
	/// <summary>
	/// Reads the report at path and returns the items that WarningIgnoreFilter does not drop.
	/// </summary>
	public abstract Task<List<T>> Parse(string path, CancellationToken token = default);
	
	public abstract (List<AtlasWarning> Warnings, Dictionary<T, List<string>> Failed) MapAsAtlas(List<T> data,
		string reportName);
	
	protected abstract WarningStatusType GetStatus(T obj);
	
	protected abstract WarningSeverityType GetSeverity(T obj);
	
	/// <summary>
	/// Returns true to drop an item. By default every item is kept.
	/// </summary>
	protected virtual bool WarningIgnoreFilter(T obj)
	{
		return false;
	}
}

/*
 * Extension helpers for warnings, covering display text, file paths, progress percentages and
 * in-memory change tracking. Edits to favorite, status, severity and comments record actions on
 * the warning and set its State and ActionsStateChanged flags. After a save,
 * SetWarningsStateAfterSaving clears those marks, drops actions flagged Deleted and calls
 * SaveInitData, so the edits must come before that call.
 */
using BelraVex.Atlas.AtlasCommonLibrary;
using BelraVex.Atlas.AtlasCoreLibrary.Classes;
using BelraVex.Atlas.AtlasCoreLibrary.Types;

namespace BelraVex.Atlas.AtlasCoreLibrary.Extensions;

public static class AtlasWarningExtensions
{
    /// <summary>
    /// Joins code, message, file name and, when positions exist, the first position's line number
    /// with spaces, e.g. "V501 text a.cpp 10". Trim removes the stray leading or trailing space
    /// left by an empty first or last part.
    /// </summary>
    public static string GetInfo(this AtlasWarning warning)
    {
        const char Separator = ' ';
        return warning.Positions.Count > 0
            ? string.Join(Separator, [
                warning.Code,
                warning.Message,
                warning.GetFileName(),
                warning.Positions.First().LineNumber]).Trim()
            : string.Join(Separator, [
                warning.Code,
                warning.Message,
                warning.GetFileName()]).Trim();
    }

    /// <summary>
    /// Builds the documentation address from the lower-cased warning code.
    /// </summary>
    public static string GetCodeLink(this AtlasWarning warning) =>
        $"https://docs.example/ru/docs/warnings/{warning.Code.ToLower()}/print/";

    /// <summary>
    /// Empty root and base path are enough here, because only the final file name component is
    /// kept.
    /// </summary>
    public static string GetFileName(this AtlasWarning warning) =>
        Path.GetFileName(
            GetNormalizedFilePath(warning, String.Empty, String.Empty));

    public static string GetFileName(this AtlasWarningPosition position) =>
        Path.GetFileName(
            GetNormalizedFilePath(position,
                String.Empty, String.Empty, false));

    /// <summary>
    /// A null FilePath gives an empty string, and the marker is never hidden for whole-warning
    /// paths.
    /// </summary>
    public static string GetNormalizedFilePath(this AtlasWarning warning, string sourceTreeRoot, string basePath, bool pvsmapLoaded = false) =>
        warning.FilePath == null
            ? string.Empty
            : AtlasUtils.NormalizePath(
                AtlasUtils.ApplySourceTreeRootToPath(
                    warning.FilePath, sourceTreeRoot,
                    false, basePath, pvsmapLoaded));

    public static string GetNormalizedFilePath(
    this AtlasWarningPosition position, string sourceTreeRoot, string basePath,
        bool hideMarker = false, bool pvsmapLoaded = false) =>
        AtlasUtils.NormalizePath(
            AtlasUtils.ApplySourceTreeRootToPath(
                position.FilePath, sourceTreeRoot,
                hideMarker, basePath, pvsmapLoaded));

    /// <summary>
    /// Percentage of warnings not in an unmarked status. For 10 warnings with 4 unmarked, the share
    /// is 0.4 and the result is 60. An empty sequence gives a share of 0, so the result is 100. The
    /// sequence is enumerated twice.
    /// </summary>
    public static double GetMarkedUpPercent(this IEnumerable<AtlasWarning> warnings)
    {
        double unmarkedCount = warnings.Count(r =>
            AtlasUtils.IsUnmarkedStatus(r.Status));

        int warningsCount = warnings.Count();
        double unmarkedShare = warningsCount > 0 ?
            unmarkedCount / warningsCount : 0;

        return 100 - (unmarkedShare * 100);
    }

    /// <summary>
    /// Percentage of warnings in a processed status. For 8 warnings with 2 processed, the result is
    /// 25. Unlike GetMarkedUpPercent, an empty sequence gives 0.
    /// </summary>
    public static double GetProcessedPercent(this IEnumerable<AtlasWarning> warnings)
    {
        double processedCount = warnings.Count(r =>
            AtlasUtils.IsProcessedStatus(r.Status));

        int allWarningsCount = warnings.Count();

        return (allWarningsCount > 0 ?
            processedCount / allWarningsCount : 0) * 100;
    }

    public static void ApplyAnalyzerType(this AtlasWarning warning, WarningAnalyzerType type)
    {
        // Bitwise flags, so applying a type already set changes nothing, and removing keeps the
        // other types.
        warning.AnalyzerTypes |= type;
    }

    public static void RemoveAnalyzerType(this AtlasWarning warning, WarningAnalyzerType type)
    {
        warning.AnalyzerTypes &= ~type;
    }

    public static bool HasAnalyzerType(this AtlasWarning warning, WarningAnalyzerType type)
    {
        return warning.AnalyzerTypes.HasFlag(type);
    }

    public static bool ChangeFavorite(this AtlasWarning warning, bool value)
    {
        if (warning.Favorite == value)
            return false;

        warning.Favorite = value;
        warning.State = EntityStateType.Changed;

        return true;
    }

    /// <summary>
    /// force records an action even when the status is unchanged, but the stored status and State
    /// change only for a real change. Returns false only when nothing was recorded.
    /// </summary>
    public static bool ChangeStatus(
        this AtlasWarning warning, WarningStatusType type,
        string author = AtlasConsts.PVSStudioUserName, bool force = false, bool byQualityProfile = false,
        bool updateRelations = true, bool updateModifiers = true)
    {
        var equals = warning.Status.Equals(type);

        if (!force && equals)
            return false;

        var action = new WarningStatusAction()
        {
            Status = type,
            Author = author,
            DbWarningId = warning.DbId,
            State = EntityStateType.Added,
            AddedByQualityProfile = byQualityProfile
        };

        if (updateRelations)
            warning.Actions.Add(action);
        // The flag is OR-ed in, so a call with updateModifiers false never clears an earlier true.
        warning.ActionsStateChanged |= updateModifiers;

        if (!equals)
        {
            warning.Status = type;
            if (updateModifiers)
                warning.State = EntityStateType.Changed;
        }

        return true;
    }

    /// <summary>
    /// Same pattern as ChangeStatus, applied to severity.
    /// </summary>
    public static bool ChangeSeverity(this AtlasWarning warning, WarningSeverityType type,
        string author = AtlasConsts.PVSStudioUserName, bool force = false, bool byQualityProfile = false,
        bool updateRelations = true, bool updateModifiers = true)
    {
        var equals = warning.Severity.Equals(type);

        if (!force && equals)
            return false;

        var action = new WarningSeverityAction()
        {
            Severity = type,
            Author = author,
            DbWarningId = warning.DbId,
            State = EntityStateType.Added,
            AddedByQualityProfile = byQualityProfile
        };

        if (updateRelations)
            warning.Actions.Add(action);
        warning.ActionsStateChanged |= updateModifiers;

        if (!equals)
        {
            warning.Severity = type;
            if (updateModifiers)
                warning.State = EntityStateType.Changed;
        }

        return true;
    }

    public static bool AddComment(this AtlasWarning warning, string comment, string author)
    {
        // Null, empty or whitespace-only comments are rejected without recording an action.
        if (string.IsNullOrWhiteSpace(comment))
            return false;

        var action = new WarningCommentAction()
        {
            Comment = comment,
            Author = author,
            DbWarningId = warning.DbId,
            State = EntityStateType.Added
        };

        warning.Actions.Add(action);
        warning.State = EntityStateType.Changed;
        warning.ActionsStateChanged = true;

        return true;
    }

    public static bool ChangeComment(this AtlasWarning warning, WarningCommentAction action, string newComment, string author)
    {
        if (action.Comment == newComment)
            return false;

        action.Comment = newComment;

        action.Edited = true;
        action.EditedBy = author;
        action.EditedAt = DateTime.UtcNow;

        // An action still marked Added is unsaved, so it keeps that state and is later inserted
        // rather than updated.
        if (!action.State.Equals(EntityStateType.Added))
            action.State = EntityStateType.Changed;
        warning.ActionsStateChanged = true;

        return true;
    }

    public static void RemoveAction(this AtlasWarning warning, WarningAction action)
    {
        // Only marks the action; it stays in the list until SetWarningsStateAfterSaving removes
        // it.
        action.State = EntityStateType.Deleted;
        warning.ActionsStateChanged = true;
    }

    public static void SetWarningsStateAfterSaving(this IEnumerable<AtlasWarning> warnings)
    {
        foreach (var warning in warnings)
        {
            if (warning.ActionsStateChanged)
            {
                // ToList takes a snapshot, because removing from Actions while enumerating it
                // directly would throw.
                var actions = warning.Actions.Where(a =>
                    !a.State.Equals(EntityStateType.Unchanged)).ToList();

                foreach (var action in actions)
                {
                    if (action.State.Equals(EntityStateType.Deleted))
                        warning.Actions.Remove(action);
                    else action.State = EntityStateType.Unchanged;
                }
            }

            // The flags are reset even for warnings whose actions were untouched.
            warning.ActionsStateChanged = false;
            warning.State = EntityStateType.Unchanged;

            warning.SaveInitData();
        }
    }
}

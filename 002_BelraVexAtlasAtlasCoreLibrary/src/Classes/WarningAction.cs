/*
 * Base for actions recorded against a warning; each instance gets a fresh GUID Id and a UTC
 * timestamp. BaseCopy builds a copy of the same type through the subclass's Create and copies the
 * shared and subclass fields through CopyFields. It then points the copy at a new warning id. Id,
 * IdKey, State and AddedByQualityProfile are not copied.
 */
using System;
using BelraVex.Atlas.AtlasCoreLibrary.Interfaces;
using BelraVex.Atlas.AtlasCoreLibrary.Types;

namespace BelraVex.Atlas.AtlasCoreLibrary.Classes;

public abstract class WarningAction : IDbIdEntity {
    public string Id { get; set; } = Guid.NewGuid().ToString();
    public int IdKey { get; set; }
    public DateTime Date { get; set; } = DateTime.UtcNow;
    public int DbType { get; set; }
    public string DbWarningId { get; set; }
    public string Author { get; set; }
    public EntityStateType State;

    /// <summary>
    /// Exact, case-sensitive match against Author.
    /// </summary>
    public bool CanManage(string user) => user.Equals(this.Author);
    
    public bool AddedByQualityProfile;

    protected abstract WarningAction Create();

    public WarningAction BaseCopy(string newWarningId) {
        var newAction = this.Create();
        this.CopyFields(newAction);
        newAction.DbWarningId = newWarningId;
        return newAction;
    }

    protected virtual void CopyFields(WarningAction newAction) {
        newAction.Author = this.Author;
        newAction.Date = this.Date;
        newAction.DbType = this.DbType;
    }
}

/*
 * Comment action holding text plus edit metadata. CopyFields copies these four fields only when
 * the target is a comment action, then defers to the base for author, date and type.
 */
using System;

namespace BelraVex.Atlas.AtlasCoreLibrary.Classes;

public class WarningCommentAction : WarningAction {
    public string Comment { get; set; }
    public bool Edited { get; set; }
    public string EditedBy { get; set; }
    public DateTime? EditedAt { get; set; }

    protected override WarningAction Create() => new WarningCommentAction();

    protected override void CopyFields(WarningAction newAction) {
        if (newAction is WarningCommentAction newComment) {
            newComment.Comment = this.Comment;
            newComment.Edited = this.Edited;
            newComment.EditedBy = this.EditedBy;
            newComment.EditedAt = this.EditedAt;
        }

        base.CopyFields(newAction);
    }
}

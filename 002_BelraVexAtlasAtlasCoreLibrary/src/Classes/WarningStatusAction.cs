/*
 * Action recording a status; copying sets Status on a matching target before the base copies
 * author, date and type.
 */
using BelraVex.Atlas.AtlasCoreLibrary.Types;

namespace BelraVex.Atlas.AtlasCoreLibrary.Classes;

public class WarningStatusAction : WarningAction {
    public WarningStatusType Status { get; set; }

    protected override WarningAction Create() => new WarningStatusAction();

    protected override void CopyFields(WarningAction newAction) {
        if (newAction is WarningStatusAction newStatus) {
            newStatus.Status = this.Status;
        }
        
        base.CopyFields(newAction);
    }
}

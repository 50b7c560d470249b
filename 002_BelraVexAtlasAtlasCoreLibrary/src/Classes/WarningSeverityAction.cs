/*
 * Action recording a severity. Its copy logic sets Severity on a matching target and then lets the
 * base copy author, date and type.
 */
using BelraVex.Atlas.AtlasCommonLibrary;

namespace BelraVex.Atlas.AtlasCoreLibrary.Classes;

public class WarningSeverityAction : WarningAction {
    public WarningSeverityType Severity { get; set; }
    
    protected override WarningAction Create() => new WarningSeverityAction();

    protected override void CopyFields(WarningAction newAction) {
        if (newAction is WarningSeverityAction newSeverity) {
            newSeverity.Severity = this.Severity;
        }
        
        base.CopyFields(newAction);
    }
}

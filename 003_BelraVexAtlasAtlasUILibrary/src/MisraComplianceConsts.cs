/*
 * Holds the fixed HTML fragments and English phrases from which a MISRA guideline compliance
 * report page is assembled by string concatenation. The fragments come in start/end pairs, with
 * text inserted between each pair. It also builds a lookup from display text to MisraCategory
 * values.
 */
using BelraVex.Atlas.AtlasCoreLibrary.Extensions;
using BelraVex.Atlas.AtlasUILibrary.Types;

namespace BelraVex.Atlas.AtlasUILibrary;

public class MisraComplianceConsts
{
	/// <summary>
	/// Ends with an open body element, so MisraHtmlEnd must be appended last to close the body and
	/// html elements.
	/// </summary>
	public const string MisraHtmlHead =
		@"<!DOCTYPE html PUBLIC ""-//W3C//DTD XHTML 1.0 Transitional//EN"" ""http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd"">
<html xmlns=""http://www.w3.org/1999/xhtml"" lang=""en"">
<head>
    <title>Messages</title>
    <meta http-equiv=""content-type"" content=""text/html; charset=utf-8"" />
    <style type=""text/css"">
        td {
            padding: 0;
            text-align: center;
            vertical-align: top;
            color: black;
            font-size: 1.0em;
        }

        .leftimg {
        float:left;
        margin: 0 15px 0 0;
        }

        legend {
            color: blue;
            font: 1.2em bold Comic Sans MS Verdana;
            text-align: center;
        }
    </style>
</head>
<body>";

	/// <summary>
	/// Ends inside the open src attribute quote, so the image path goes straight between this and
	/// MisraHtmlImageContainerEnd, which closes the quote and fixes the image at 115 by 111 pixels.
	/// </summary>
	public const string MisraHtmlImageContainerStart = @"<p><img src=""";
	public const string MisraHtmlImageContainerEnd = @""" width=""115"" height=""111""/>";

	public const string MisraHtmlTitle = @"<h2>MISRA Guideline Compliance Summary</h2>";

	public const string MisraHtmlEnd = @"    </body>
</html>";

	public const string MisraHtmlNoMisraFound =
		@"<p style = ""font: 13pt normal Century Gothic;"">Checking tool : <b>PVS - Studio</b></p>
<p style = ""font: 13pt normal Century Gothic;"">Summary: No deviations or violations were found in your project.</b></p>";

	/// <summary>
	/// Opens the table and writes a header row of four equal-width columns, so each data row added
	/// before MisraHtmlComplianceTableEnd needs four cells to line up.
	/// </summary>
	public const string MisraHtmlComplianceTableStart = @"<table style=""width: 100%; font: 14pt normal Century Gothic;"">
      <caption style=""font-weight: bold;background: #fff;color: #000;border: none !important;""></caption>
      <tr style=""background: #454545; color: white;"">
      <th style=""width: 25%;"">Guideline</th>
      <th style=""width: 25%;"">Category</th>
      <th style=""width: 25%;"">Recategorization</th>
      <th style=""width: 25%;"">Compliance</th>
      </tr>";

	public const string MisraHtmlComplianceTableEnd = @"</table><br/><br/>";

	public const string MisraHtmlGuidelinesStart = @"<p style=""font: 13pt normal Century Gothic;"">Guidelines: <b>";
	public const string MisraHtmlGuidelinesEnd = @"</b></p>";

	public const string MisraHtmlCheckingTool =
		@"<p style=""font: 13pt normal Century Gothic;"">Checking tool: <b>PVS-Studio</b></p></p><hr align=""left"" width=""545"" size=""1"" color=""#999999"" />";

	public const string MisraHtmlResultCompliant =
		@"<p style=""font: 13pt normal Century Gothic;"">Result: <b style='color:green !important;'>Compliant</b></p>";

	public const string MisraHtmlResultNotCompliant =
		@"<p style=""font: 13pt normal Century Gothic;"">Result: <b style='color:red !important;'>Not compliant</b></p>";

	/// <summary>
	/// Wraps summary text such as MisraSummaryNoDeviationsOrViolationsText.
	/// </summary>
	public const string MisraHtmlSummaryStart = @"<p style=""font: 13pt normal Century Gothic;"">Summary: ";
	public const string MisraHtmlSummaryEnd = @"</p>";

	public const string MisraSummaryNoDeviationsOrViolationsText =
		"No deviations or violations were found in your project.";

	/// <summary>
	/// The leading space lets a count be joined directly in front, for example "2" followed by this
	/// text gives "2 mandatory guideline".
	/// </summary>
	public const string MisraMandatoryGuidelineText = " mandatory guideline";
	public const string MisraRequiredGuidelineText = " required guideline";
	public const string MisraAdvisoryGuidelineText = " advisory guideline";
	public const string MisraViolationOfText = "There were violations of ";
	public const string MisraDeviationsOfText = "There were deviations of ";

	public const string MisraDeviationsText = "Deviations";
	public const string MisraViolationsText = "Violations";

	public const string MisraNotSupportedText = "Not Supported";

	public const string MisraCategoryC2012 = "MISRA C 2012";
	public const string MisraCategoryC2023 = "MISRA C 2023";
	public const string MisraCategoryCpp2008 = "MISRA CPP 2008";
	public const string MisraCategoryCpp2023 = "MISRA CPP 2023";

	/// <summary>
	/// Built once, when the class is first used, by keying every MisraCategory value on the string
	/// its GetDescription returns. ToDictionary throws if two values give the same description,
	/// which would make the type fail to initialize.
	/// </summary>
	public static readonly Dictionary<string, MisraCategory>
		MisraCategoriesByDescription = Enum.GetValues<MisraCategory>()
			.ToDictionary(x => x.GetDescription(), x => x);
}

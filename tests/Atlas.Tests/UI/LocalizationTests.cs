/*
 * Resolves AtlasLocalizationProvider from a service collection set up for one user language. Its
 * values must follow that language, unless a culture is forced. It must also format status-change
 * text in that language. A further test scans the provider's source for every key it reads and
 * checks that both resource files have a value for each.
 */
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using BelraVex.Atlas.AtlasCommonLibrary;
using BelraVex.Atlas.AtlasCoreLibrary;
using BelraVex.Atlas.AtlasCoreLibrary.Classes;
using BelraVex.Atlas.AtlasCoreLibrary.Types;
using BelraVex.Atlas.AtlasUILibrary.Extensions;
using BelraVex.Atlas.AtlasUILibrary.Services.Localization;
using Microsoft.Extensions.DependencyInjection;

namespace Atlas.Tests.UI;

public class LocalizationTests
{
	private static AtlasLocalizationProvider Provider(AppLanguageType language) =>
		new ServiceCollection().AddAtlasLocalization(language).BuildServiceProvider()
			.GetRequiredService<AtlasLocalizationProvider>();

	/// <summary>
	/// CallerFilePath is filled in at compile time with this test file's path. The relative path
	/// then leads to the UI library's src folder, so the test needs the source tree present there
	/// when it runs.
	/// </summary>
	private static string UiSources([CallerFilePath] string testFile = "") =>
		Path.GetFullPath(Path.Combine(Path.GetDirectoryName(testFile)!, "../../../003_BelraVexAtlasAtlasUILibrary/src"));

	[Theory]
	[InlineData(AppLanguageType.En, "Cancel")]
	[InlineData(AppLanguageType.Ru, "Отмена")]
	public void ValueFollowsUserLanguage(AppLanguageType language, string expected)
	{
		Assert.Equal(expected, Provider(language).Button_Cancel);
	}

	[Fact]
	public void ForcedCultureOverridesUserLanguage()
	{
		// The user is English, yet passing the Russian culture explicitly must return the Russian
		// value.
		Assert.Equal("Отмена", Provider(AppLanguageType.En).GetLocalizationByCulture(AtlasConsts.ruCulture, "Atlas_Button_Cancel"));
	}

	[Theory]
	[InlineData(AppLanguageType.En, "Status changed to False positive")]
	[InlineData(AppLanguageType.Ru, "Статус изменён на «Ложное срабатывание»")]
	public void StatusChangeIsFormattedWithItsArguments(AppLanguageType language, string expected)
	{
		var action = new WarningStatusAction { Status = WarningStatusType.FalsePositive };
		Assert.Equal(expected, action.ToString(Provider(language)));
	}

	[Fact]
	public void EveryKeyTheProviderReadsIsInBothResources()
	{
		string src = UiSources();
		// The regex captures only the first string-literal argument of each Localize(" call; keys
		// passed any other way are not found.
		var keys = Regex.Matches(File.ReadAllText(Path.Combine(src, "Services/Localization/AtlasLocalizationProvider.cs")), @"Localize\(""(\w+)""")
			.Select(m => m.Groups[1].Value).Distinct().ToList();
		// This guards against the regex matching nothing, which would make the loop below pass
		// with nothing checked.
		Assert.True(keys.Count > 100, $"only {keys.Count} keys read from the provider source");

		foreach (string resx in new[] { "AtlasLocalization.resx", "AtlasLocalization.ru.resx" })
		{
			// ToDictionary throws if a resource file repeats a name.
			var values = XDocument.Load(Path.Combine(src, "Resources", resx)).Root!.Elements("data")
				.ToDictionary(d => (string)d.Attribute("name")!, d => (string?)d.Element("value"));
			// A key counts as missing when it is absent, when its value is empty or whitespace, or
			// when its value element is missing.
			var missing = keys.Where(k => string.IsNullOrWhiteSpace(values.GetValueOrDefault(k))).ToList();
			Assert.True(missing.Count == 0, $"{resx} lacks: {string.Join(", ", missing)}");
		}
	}
}

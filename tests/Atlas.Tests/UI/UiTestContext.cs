using BelraVex.Atlas.AtlasCommonLibrary;
using BelraVex.Atlas.AtlasUILibrary.Interfaces.Services;
using BelraVex.Atlas.AtlasUILibrary.Resources;
using BelraVex.Atlas.AtlasUILibrary.Services.Localization;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Localization;

namespace Atlas.Tests.UI;

public static class UiTestContext
{
	/// <summary>
	/// The app's localization chain (as its Startup registers it) for a user of the given language.
	/// </summary>
	public static IServiceCollection AddAtlasLocalization(this IServiceCollection services, AppLanguageType language)
	{
		services.AddSingleton<IUserContainer>(new TestUserContainer { Language = language });
		services.AddScoped<AppBaseLocalizer<AtlasLocalization>>();
		services.AddScoped<AtlasLocalizationProvider>();
		services.AddScoped(typeof(IStringLocalizer<>), typeof(CustomStringLocalizer<>));
		return services;
	}

	/// <summary>
	/// Test double of the app's user container: the localizer reads only the language.
	/// </summary>
	private class TestUserContainer : IUserContainer
	{
		public string UserName => "test";
		public AppThemeType Theme => AppThemeType.Light;
		public AppLanguageType Language { get; set; }
		public bool MacOS { get; set; }
		public TimeZoneInfo UserTimeZoneInfo => TimeZoneInfo.Utc;
		public EventHandler UserNameChanged { get; set; }
		public EventHandler LanguageChanged { get; set; }
		public void ChangeUserName(string value) { }
		public void ChangeTheme(AppThemeType theme) { }
		public void ChangeLanguage(AppLanguageType language) => Language = language;
		public void SetTimeZoneInfo(TimeZoneInfo timeZoneInfo) { }
	}
}

// Stand-in for ABP's setting system: a setting's value is the configuration value "Settings:<name>".
using Microsoft.Extensions.Configuration;

namespace Volo.Abp.Settings;

public interface ISettingProvider
{
    Task<string?> GetOrNullAsync(string name);
}

public class ConfigurationSettingProvider(IConfiguration configuration) : ISettingProvider
{
    public Task<string?> GetOrNullAsync(string name) => Task.FromResult(configuration["Settings:" + name]);
}

public static class SettingProviderExtensions
{
    /// <summary>The setting converted to T, or defaultValue when it is not set.</summary>
    public static async Task<T> GetAsync<T>(this ISettingProvider settingProvider, string name, T defaultValue = default!)
        where T : struct
    {
        var value = await settingProvider.GetOrNullAsync(name).ConfigureAwait(false);
        return value.IsNullOrEmpty() ? defaultValue : (T)Convert.ChangeType(value!, typeof(T), System.Globalization.CultureInfo.InvariantCulture);
    }
}

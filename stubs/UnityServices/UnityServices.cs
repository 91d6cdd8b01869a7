// Stand-in for Unity Gaming Services (Core, Authentication, Remote Config; the cloud services can't be
// had here): start-up and anonymous sign-in succeed locally; Remote Config reads its settings from the
// JSON file named by INSPEC_REMOTE_CONFIG (an object of key -> value; no file = no settings).
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Unity.Services.Core
{
    public enum ServicesInitializationState { Uninitialized, Initialized }

    public static class UnityServices
    {
        public static ServicesInitializationState State { get; private set; }

        public static Task InitializeAsync()
        {
            State = ServicesInitializationState.Initialized;
            return Task.CompletedTask;
        }
    }
}

namespace Unity.Services.Authentication
{
    public class AuthenticationService
    {
        public static AuthenticationService Instance { get; } = new AuthenticationService();

        public bool IsSignedIn { get; private set; }

        public Task SignInAnonymouslyAsync()
        {
            if (Unity.Services.Core.UnityServices.State != Unity.Services.Core.ServicesInitializationState.Initialized)
                return Task.FromException(new InvalidOperationException("Unity Services are not initialized."));
            IsSignedIn = true;
            return Task.CompletedTask;
        }
    }
}

namespace Unity.Services.RemoteConfig
{
    public class ConfigResponse { }

    public class RuntimeConfig
    {
        readonly Dictionary<string, JToken> values;

        internal RuntimeConfig(Dictionary<string, JToken> values) { this.values = values; }

        public string GetString(string key, string defaultValue = "")
            => values.TryGetValue(key, out JToken value) && value.Type != JTokenType.Null ? value.ToString() : defaultValue;
    }

    public class RemoteConfigService
    {
        public static RemoteConfigService Instance { get; } = new RemoteConfigService();

        public RuntimeConfig appConfig { get; private set; } = new RuntimeConfig(new Dictionary<string, JToken>());

        public event Action<ConfigResponse> FetchCompleted;

        /// <summary>Reads the settings file now and raises FetchCompleted; the attribute structs are not used.</summary>
        public void FetchConfigs<TUserAttributes, TAppAttributes>(TUserAttributes userAttributes, TAppAttributes appAttributes)
            where TUserAttributes : struct where TAppAttributes : struct
        {
            string path = Environment.GetEnvironmentVariable("INSPEC_REMOTE_CONFIG");
            var values = new Dictionary<string, JToken>();
            if (!string.IsNullOrEmpty(path) && File.Exists(path))
                foreach (var property in JObject.Parse(File.ReadAllText(path)).Properties())
                    values[property.Name] = property.Value;
            appConfig = new RuntimeConfig(values);
            FetchCompleted?.Invoke(new ConfigResponse());
        }
    }
}

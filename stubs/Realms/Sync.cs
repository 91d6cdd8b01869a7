// Replacement for the Realm .NET SDK: Realms.Sync, a local sign-in service (accounts in a file) with no remote side.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using MongoDB.Bson;
using Newtonsoft.Json;

namespace Realms.Sync
{
    public enum MetadataPersistenceMode
    {
        /// <summary>
        /// Only NotEncrypted exists in this stub; the Realm SDK's enum also has Encrypted and
        /// Disabled.
        /// </summary>
        NotEncrypted,
    }

    public class AppConfiguration
    {
        public AppConfiguration(string appId) { AppId = appId; }

        public string AppId { get; }
        /// <summary>
        /// Nothing in this stub reads this setting: the accounts file is always written as plain
        /// JSON, unlike the Realm SDK, which uses it to decide how user metadata is stored.
        /// </summary>
        public MetadataPersistenceMode MetadataPersistenceMode { get; set; }
    }

    public class AppException : Exception
    {
        public AppException(string message, int statusCode) : base(message) { StatusCode = statusCode; }

        public int StatusCode { get; }
    }

    public class Credentials
    {
        internal string Email;
        internal string Password;
        internal bool IsAnonymous;
        internal bool Reuse;

        private Credentials() { }

        public static Credentials EmailPassword(string email, string password) => new Credentials { Email = email, Password = password };

        public static Credentials Anonymous(bool reuseExisting = true) => new Credentials { IsAnonymous = true, Reuse = reuseExisting };
    }

    /// <summary>
    /// An app: its accounts and signed-in user are kept in accounts.json under
    /// persistentDataPath/mongodb-realm/APP-ID/. Passwords are kept as salted PBKDF2 hashes.
    /// </summary>
    public class App
    {
        private static readonly Dictionary<string, App> Apps = new Dictionary<string, App>();
        private readonly string _file;
        private Accounts _accounts;

        private App(string appId)
        {
            AppId = appId;
            _file = Path.Combine(UnityEngine.Application.persistentDataPath, "mongodb-realm", appId, "accounts.json");
            _accounts = File.Exists(_file) ? JsonConvert.DeserializeObject<Accounts>(File.ReadAllText(_file)) : new Accounts();
            EmailPasswordAuth = new EmailPasswordClient(this);
        }

        internal string AppId { get; }

        public static App Create(AppConfiguration config)
        {
            lock (Apps)
            {
                if (!Apps.TryGetValue(config.AppId, out var app)) Apps[config.AppId] = app = new App(config.AppId);
                return app;
            }
        }

        internal static void ForgetAll()
        {
            lock (Apps) Apps.Clear();
        }

        public EmailPasswordClient EmailPasswordAuth { get; }

        public User CurrentUser => _accounts.CurrentUserId == null ? null : UserFor(FindAccount(_accounts.CurrentUserId));

        public Task<User> LogInAsync(Credentials credentials)
        {
            Account account;
            if (credentials.IsAnonymous)
            {
                account = credentials.Reuse ? _accounts.Users.FirstOrDefault(a => a.Anonymous) : null;
                if (account == null)
                {
                    account = new Account { Id = ObjectId.GenerateNewId().ToString(), Anonymous = true };
                    _accounts.Users.Add(account);
                }
            }
            else
            {
                account = _accounts.Users.FirstOrDefault(a => !a.Anonymous && a.Email == credentials.Email);
                if (account == null || Hash(credentials.Password ?? "", account.Salt) != account.Hash)
                    return Task.FromException<User>(new AppException("invalid username/password", 401));
            }
            _accounts.CurrentUserId = account.Id;
            Save();
            return Task.FromResult(UserFor(account));
        }

        internal Task Register(string email, string password)
        {
            if (string.IsNullOrEmpty(email) || !email.Contains('@'))
                return Task.FromException(new AppException("email invalid", 400));
            if (password == null || password.Length < 6 || password.Length > 128)
                return Task.FromException(new AppException("password must be between 6 and 128 characters", 400));
            if (_accounts.Users.Any(a => a.Email == email))
                return Task.FromException(new AppException("name already in use", 409));
            var salt = Convert.ToBase64String(RandomNumberGenerator.GetBytes(16));
            _accounts.Users.Add(new Account { Id = ObjectId.GenerateNewId().ToString(), Email = email, Salt = salt, Hash = Hash(password, salt) });
            Save();
            return Task.CompletedTask;
        }

        internal Task SetPassword(string email, string password)
        {
            if (password == null || password.Length < 6 || password.Length > 128)
                return Task.FromException(new AppException("password must be between 6 and 128 characters", 400));
            var account = _accounts.Users.First(a => !a.Anonymous && a.Email == email);
            account.Salt = Convert.ToBase64String(RandomNumberGenerator.GetBytes(16));
            account.Hash = Hash(password, account.Salt);
            Save();
            return Task.CompletedTask;
        }

        internal bool IsRegistered(string email) => _accounts.Users.Any(a => !a.Anonymous && a.Email == email);

        internal void LogOut(string userId)
        {
            if (_accounts.CurrentUserId == userId) _accounts.CurrentUserId = null;
            Save();
        }

        private Account FindAccount(string id) => _accounts.Users.FirstOrDefault(a => a.Id == id);

        private User UserFor(Account account) => account == null ? null : new User(this, account.Id, account.Email);

        private static string Hash(string password, string salt) =>
            Convert.ToBase64String(Rfc2898DeriveBytes.Pbkdf2(password, Convert.FromBase64String(salt), 10000, HashAlgorithmName.SHA256, 32));

        private void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(_file));
            File.WriteAllText(_file, JsonConvert.SerializeObject(_accounts, Formatting.Indented));
        }

        private class Accounts
        {
            public string CurrentUserId;
            public List<Account> Users = new List<Account>();
        }

        private class Account
        {
            public string Id;
            public string Email;
            public string Salt;
            public string Hash;
            public bool Anonymous;
        }
    }

    public class EmailPasswordClient
    {
        private readonly App _app;

        internal EmailPasswordClient(App app) { _app = app; }

        public Task RegisterUserAsync(string email, string password) => _app.Register(email, password);

        /// <summary>There is no mail service: refused for an unknown address and for a known one.</summary>
        public Task SendResetPasswordEmailAsync(string email) => Task.FromException(_app.IsRegistered(email)
            ? new AppException("no e-mail service is configured for this app", 501)
            : new AppException("user not found", 404));

        /// <summary>
        /// The app's password reset function, which the real service runs on its server: given the e-mail, the
        /// new password and the call's arguments, true lets the reset through. Set by whoever configures the
        /// service (the host); unset, there is none and every reset is refused.
        /// </summary>
        public static Func<string, string, object[], bool> ResetFunction { get; set; }

        public Task CallResetPasswordFunctionAsync(string email, string password, params object[] functionArgs)
        {
            if (ResetFunction == null)
                return Task.FromException(new AppException("function not found: no password reset function is configured", 404));
            if (!_app.IsRegistered(email))
                return Task.FromException(new AppException("user not found", 404));
            if (!ResetFunction(email, password, functionArgs))
                return Task.FromException(new AppException("the password reset function refused the reset", 400));
            return _app.SetPassword(email, password);
        }
    }

    public class UserProfile
    {
        public string Email { get; internal set; }
        public string FirstName { get; internal set; }
        public string LastName { get; internal set; }
    }

    public class User
    {
        internal User(App app, string id, string email)
        {
            App = app;
            Id = id;
            Profile = new UserProfile { Email = email };
            Functions = new FunctionsClient();
        }

        internal App App { get; }
        public string Id { get; }
        public UserProfile Profile { get; }
        public FunctionsClient Functions { get; }

        public Task LogOutAsync()
        {
            App.LogOut(Id);
            return Task.CompletedTask;
        }
    }

    /// <summary>Server functions: there is no server, so every call is refused.</summary>
    public class FunctionsClient
    {
        public Task<T> CallAsync<T>(string name, params object[] args) =>
            Task.FromException<T>(new AppException($"function not found: '{name}' (no server functions here)", 404));
    }

    /// <summary>A synchronized realm of a user: a local file of its own, never synchronized.</summary>
    public class FlexibleSyncConfiguration : RealmConfigurationBase
    {
        public FlexibleSyncConfiguration(User user, string optionalPath = null)
            : base(optionalPath ?? Path.Combine("mongodb-realm", user.App.AppId, user.Id, "flx_sync_default.realm"))
        {
            User = user;
        }

        public User User { get; }

        internal override bool IsSynced => true;
    }

    /// <summary>The queries a synchronized realm subscribes to; they are recorded, there is nothing to download.</summary>
    public class SubscriptionSet
    {
        private readonly List<string> _queries = new List<string>();
        private bool _updating;

        public void Update(Action action)
        {
            _updating = true;
            try { action(); }
            finally { _updating = false; }
        }

        public void Add<T>(IQueryable<T> query)
        {
            if (!_updating) throw new InvalidOperationException("Subscriptions can only be changed inside SubscriptionSet.Update.");
            var text = query.Expression.ToString();
            if (!_queries.Contains(text)) _queries.Add(text);
        }

        public Task WaitForSynchronizationAsync() => Task.CompletedTask;
    }

    /// <summary>The sync session: no remote side, so there is never anything to upload or download.</summary>
    public class Session
    {
        public Task WaitForUploadAsync() => Task.CompletedTask;

        public Task WaitForDownloadAsync() => Task.CompletedTask;
    }
}

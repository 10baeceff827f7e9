/*
 * Stands in for the AWS Cognito Identity credentials of the AWS SDK for Unity. The identity id
 * comes from the Facebook login ("<region>:fb-<user id>"); without one it is a new unauthenticated
 * id. The cached id is kept per identity pool and device user in STUBS_DATA. STUBS_OFFLINE=1 fails
 * the fetch with "Network Unavailable".
 */
using System;
using System.Collections.Generic;
using System.IO;
using Facebook.Unity;
using UnityEngine;
using Stubs;

namespace Amazon.CognitoIdentity
{
    public delegate void AmazonCognitoIdentityCallback<T>(AmazonCognitoIdentityResult<T> result);

    public class AmazonCognitoIdentityResult<T>
    {
        public T Response { get; internal set; }
        public Exception Exception { get; internal set; }
    }

    public class CognitoAWSCredentials
    {
        readonly string cacheFile;
        readonly RegionEndpoint region;
        readonly Dictionary<string, string> logins = new Dictionary<string, string>();
        string identityId;

        public CognitoAWSCredentials(string identityPoolId, RegionEndpoint region)
        {
            this.region = region;
            cacheFile = StubData.PathOf("cognito-" + identityPoolId + "-" + FB.Me.id + ".txt");
            identityId = File.Exists(cacheFile) ? File.ReadAllText(cacheFile) : "";
        }

        public void AddLogin(string providerName, string token)
        {
            logins[providerName] = token;
        }

        public void GetIdentityIdAsync(AmazonCognitoIdentityCallback<string> callback)
        {
            var result = new AmazonCognitoIdentityResult<string>();
            try
            {
                if (Environment.GetEnvironmentVariable("STUBS_OFFLINE") == "1")
                    throw new Exception("Network Unavailable");
                result.Response = IdentityOfLogins();
            }
            catch (Exception e)
            {
                result.Exception = e;
            }
            EngineHost.Post(() => callback(result));
        }

        string IdentityOfLogins()
        {
            string token;
            if (!logins.TryGetValue("graph.facebook.com", out token) && AccessToken.CurrentAccessToken != null)
                token = AccessToken.CurrentAccessToken.TokenString;
            if (token == null)
                return identityId != "" ? identityId : region.SystemName + ":" + Guid.NewGuid();
            string user = FB.UserOfToken(token);
            if (user == null)
                throw new Exception("Invalid login token.");
            return region.SystemName + ":fb-" + user;
        }

        // The identity a service call is signed with: the cached one, else fetched and cached first,
        // as the SDK does when it gets credentials for a call.
        internal string IdentityForCall()
        {
            if (identityId == "")
                CacheIdentityId(IdentityOfLogins());
            return identityId;
        }

        public string GetCachedIdentityId()
        {
            return identityId;
        }

        public void CacheIdentityId(string identityId)
        {
            this.identityId = identityId;
            File.WriteAllText(cacheFile, identityId);
        }

        public void Clear()
        {
            identityId = "";
            logins.Clear();
            File.Delete(cacheFile);
        }
    }
}

/*
 * Stands in for the smaller parts of the AWS SDK for Unity that the game touches: the main-thread
 * initializer, the asynchronous result types, Mobile Analytics (events are logged to stderr),
 * Cognito Sync and DynamoDB clients (constructed only), and SNS with the GCM registration helper
 * (a registration id from the sender id and device user, an endpoint ARN from the token).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Amazon.CognitoIdentity;
using Amazon.Runtime;
using Amazon.SimpleNotificationService.Model;
using UnityEngine;

namespace Amazon
{
    public static class UnityInitializer
    {
        /// <summary>
        /// Empty in this stub, where the AWS SDK attaches its main-thread dispatcher to the given
        /// object.
        /// </summary>
        public static void AttachToGameObject(GameObject gameObject)
        {
        }
    }
}

namespace Amazon.Runtime
{
    public delegate void AmazonServiceCallback<TRequest, TResponse>(AmazonServiceResult<TRequest, TResponse> responseObject);

    public class AmazonServiceResult<TRequest, TResponse>
    {
        public TRequest Request { get; internal set; }
        public TResponse Response { get; internal set; }
        public Exception Exception { get; internal set; }
        public object state { get; internal set; }
    }

    public class AsyncOptions
    {
        public object State { get; set; }
    }
}

namespace Amazon.MobileAnalytics.MobileAnalyticsManager
{
    public class MobileAnalyticsManager
    {
        static readonly Dictionary<string, MobileAnalyticsManager> instances = new Dictionary<string, MobileAnalyticsManager>();

        public static MobileAnalyticsManager GetOrCreateInstance(string appId, CognitoAWSCredentials credentials, RegionEndpoint regionEndpoint)
        {
            if (!instances.ContainsKey(appId))
                instances[appId] = new MobileAnalyticsManager();
            return instances[appId];
        }

        public void RecordEvent(global::Amazon.MobileAnalytics.MobileAnalyticsManager.CustomEvent customEvent)
        {
            // Printed at once in this stub; the SDK's manager stores events and submits them to
            // the service in batches.
            Console.Error.WriteLine("analytics: " + customEvent);
        }

        // GameManager names the event type through the manager (MobileAnalyticsManager.CustomEvent),
        // StoreController through the namespace; both are the same event.
        public class CustomEvent : global::Amazon.MobileAnalytics.MobileAnalyticsManager.CustomEvent
        {
            public CustomEvent(string eventType) : base(eventType)
            {
            }
        }
    }

    public class CustomEvent
    {
        readonly string eventType;
        readonly Dictionary<string, string> attributes = new Dictionary<string, string>();
        readonly Dictionary<string, double> metrics = new Dictionary<string, double>();

        public CustomEvent(string eventType)
        {
            this.eventType = eventType;
        }

        public void AddAttribute(string attributeName, string attributeValue)
        {
            attributes[attributeName] = attributeValue;
        }

        public void AddMetric(string metricName, double metricValue)
        {
            metrics[metricName] = metricValue;
        }

        public override string ToString()
        {
            return eventType + string.Concat(attributes.Select(a => " " + a.Key + "=" + a.Value))
                + string.Concat(metrics.Select(m => " " + m.Key + "=" + m.Value.ToString(System.Globalization.CultureInfo.InvariantCulture)));
        }
    }
}

namespace Amazon.CognitoSync
{
    public class AmazonCognitoSyncConfig
    {
        public RegionEndpoint RegionEndpoint { get; set; }
    }
}

namespace Amazon.CognitoSync.SyncManager
{
    public class CognitoSyncManager
    {
        public CognitoSyncManager(CognitoAWSCredentials credentials, AmazonCognitoSyncConfig config)
        {
        }
    }
}

namespace Amazon.DynamoDBv2
{
    public interface IAmazonDynamoDB
    {
    }

    public class AmazonDynamoDBClient : IAmazonDynamoDB
    {
        public AmazonDynamoDBClient(CognitoAWSCredentials credentials, RegionEndpoint region)
        {
        }
    }
}

namespace Amazon.DynamoDBv2.DataModel
{
    public class DynamoDBContext
    {
        public DynamoDBContext(IAmazonDynamoDB client)
        {
        }
    }
}

namespace Amazon.DynamoDBv2.Model
{
    // ServerSettings.cs imports this namespace but uses nothing from it.
    public class AttributeValue
    {
    }
}

namespace Amazon.SimpleNotificationService.Util
{
    // ServerSettings.cs imports this namespace but uses nothing from it.
    public class Message
    {
    }
}

namespace Amazon.SimpleNotificationService.Model
{
    public class CreatePlatformEndpointRequest
    {
        public string Token { get; set; }
        public string PlatformApplicationArn { get; set; }
    }

    public class CreatePlatformEndpointResponse
    {
        public string EndpointArn { get; set; }
    }
}

namespace Amazon.SimpleNotificationService
{
    public interface IAmazonSimpleNotificationService
    {
        void CreatePlatformEndpointAsync(CreatePlatformEndpointRequest request,
            AmazonServiceCallback<CreatePlatformEndpointRequest, CreatePlatformEndpointResponse> callback, AsyncOptions options = null);
    }

    public class AmazonSimpleNotificationServiceClient : IAmazonSimpleNotificationService
    {
        readonly RegionEndpoint region;

        public AmazonSimpleNotificationServiceClient(CognitoAWSCredentials credentials, RegionEndpoint region)
        {
            this.region = region;
        }

        public void CreatePlatformEndpointAsync(CreatePlatformEndpointRequest request,
            AmazonServiceCallback<CreatePlatformEndpointRequest, CreatePlatformEndpointResponse> callback, AsyncOptions options = null)
        {
            // Built locally without an SNS call, so in this stub the result never carries an
            // Exception, unlike the SDK client, which reports service errors there.
            var result = new AmazonServiceResult<CreatePlatformEndpointRequest, CreatePlatformEndpointResponse>
            {
                Request = request,
                Response = new CreatePlatformEndpointResponse
                {
                    EndpointArn = "arn:aws:sns:" + region.SystemName + ":endpoint/" + request.PlatformApplicationArn + "/" + request.Token
                },
                state = options != null ? options.State : null
            };
            EngineHost.Post(() => callback(result));
        }
    }

    public static class GCM
    {
        public static void Register(Action<string> onRegister, params string[] senderIds)
        {
            string regId = "gcm-" + string.Join("-", senderIds) + "-" + Facebook.Unity.FB.Me.id;
            EngineHost.Post(() => onRegister(regId));
        }
    }
}

/*
 * Stands in for the AWS Lambda client of the AWS SDK for Unity: each InvokeAsync hands the function
 * name, payload and the caller's Cognito identity (fetched and cached first if need be) to the
 * game-server stand-in (GameServer) and answers through EngineHost.Post. An exception inside a function comes back as FunctionError
 * "Unhandled" with {"errorMessage": ...} as payload; STUBS_OFFLINE=1 fails every call with
 * "Network Unavailable".
 */
using System;
using System.IO;
using System.Text;
using System.Text.Json;
using Amazon.CognitoIdentity;
using Amazon.Lambda.Model;
using Amazon.Runtime;
using UnityEngine;
using Stubs;

namespace Amazon.Lambda
{
    public enum InvocationType { Event, RequestResponse, DryRun }

    public interface IAmazonLambda
    {
        void InvokeAsync(InvokeRequest request, AmazonServiceCallback<InvokeRequest, InvokeResponse> callback, AsyncOptions options = null);
    }

    public class AmazonLambdaClient : IAmazonLambda
    {
        readonly CognitoAWSCredentials credentials;

        public AmazonLambdaClient(CognitoAWSCredentials credentials, RegionEndpoint region)
        {
            this.credentials = credentials;
        }

        public void InvokeAsync(InvokeRequest request, AmazonServiceCallback<InvokeRequest, InvokeResponse> callback, AsyncOptions options = null)
        {
            var result = new AmazonServiceResult<InvokeRequest, InvokeResponse> { Request = request, state = options != null ? options.State : null };
            if (Environment.GetEnvironmentVariable("STUBS_OFFLINE") == "1")
                result.Exception = new Exception("Network Unavailable");
            else
            {
                string identity = null;
                try
                {
                    identity = credentials.IdentityForCall();
                    result.Response = new InvokeResponse { StatusCode = 200, Payload = Stream(GameServer.Invoke(request.FunctionName, request.Payload, identity)) };
                }
                catch (Exception e) when (identity == null || e is ResourceNotFoundException)
                {
                    result.Exception = e;
                }
                catch (Exception e)
                {
                    result.Response = new InvokeResponse { StatusCode = 200, FunctionError = "Unhandled", Payload = Stream("{\"errorMessage\":" + JsonSerializer.Serialize(e.Message) + "}") };
                }
            }
            EngineHost.Post(() => callback(result));
        }

        static MemoryStream Stream(string text)
        {
            return new MemoryStream(Encoding.UTF8.GetBytes(text));
        }
    }
}

namespace Amazon.Lambda.Model
{
    public class InvokeRequest
    {
        public string FunctionName { get; set; }
        public string Payload { get; set; }
        public InvocationType InvocationType { get; set; }
    }

    public class InvokeResponse
    {
        public MemoryStream Payload { get; set; }
        public string FunctionError { get; set; }
        public int StatusCode { get; set; }
    }

    public class ResourceNotFoundException : Exception
    {
        public ResourceNotFoundException(string message) : base(message)
        {
        }
    }
}

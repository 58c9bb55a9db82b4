/*
 * Runs one JSON-RPC 2.0 call for a device serial through the process started by
 * ExecuteUdpConfCProcess. PerformWork passes "-s <serial>" as the arguments. It writes a single
 * request line to stdin, built from the subclass's JRpcMethod and JRpcRequestParams, and collects
 * every stdout line in a buffer. ParseResult then looks for the reply carrying this item's id. An
 * error object in that reply is thrown as JRpcError; otherwise the result dictionary goes to the
 * subclass's ParseJRpcResult.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Web.Script.Serialization;

namespace com.priroza.udpconfigc.Services
{
    [Serializable()]
    class JRpcError : Exception
    {
        /// <summary>
        /// Values from -32700 to -32603 are the JSON-RPC 2.0 predefined codes. The cast keeps any
        /// other integer as an undefined member.
        /// </summary>
        public enum ErrorCode
        {
            None = 0,
            ParseError = -32700,
            InvalidRequest = -32600,
            UnknownMethod = -32601,
            InvalidParams = -32602,
            InternalError = -32603,
            ServerError = -32000,
            PermissionDenied = -32001
        }

        public JRpcError(int code, string message) : base(message)
        {
            Code = (ErrorCode) code;
        }

        public ErrorCode Code { get; private set; }
    }


    public abstract class JRpcWorkItem<T> : UdpConfCWorkItemBase<T> where T : class
    {
        StringBuilder resultString;
        string serial;
        int requestId;
        
        public JRpcWorkItem(string serial, AsyncCallback<T> callback, string name, bool useSynchronizationContext) : base(callback, useSynchronizationContext, name, false)
        {
            this.serial = serial;
            // The seed is the current millisecond, 0 to 999, and Next gives an id between 0 and
            // 999,999,999, which fits in an int.
            Random rand = new Random(DateTime.Now.Millisecond);
            requestId = rand.Next(0, 1000000000);
        }

        protected override T PerformWork()
        {
            // A fresh buffer for each run, so lines from an earlier PerformWork never reach
            // ParseResult.
            resultString = new StringBuilder();

            ExecuteUdpConfCProcess(
                String.Format("-s {0}", serial),
                StdOutUpdate,
                WriteToStdIn);

            return ParseResult(resultString.ToString());
        }

        void WriteToStdIn(StreamWriter stream)
        {
            // Doubled braces are literal braces. With id 42, method getNetworkAddresses and params
            // {} the line reads {"jsonrpc": "2.0", "method": "getNetworkAddresses", "params": {},
            // "id": 42}. Flush pushes it to the process at once.
            stream.WriteLine(String.Format(
                "{{\"jsonrpc\": \"2.0\", \"method\": \"{2}\", \"params\": {1}, \"id\": {0}}}",
                requestId,
                JRpcRequestParams(),
                JRpcMethod()));
            stream.Flush();
        }

        void StdOutUpdate(string line)
        {
            resultString.AppendLine(line);
        }

        /// <summary>
        /// Gives a quoted, escaped JSON string literal, so a"b becomes "a\"b" and null becomes "".
        /// </summary>
        protected static string JsonString(string value)
        {
            return new JavaScriptSerializer().Serialize(value ?? "");
        }

        protected abstract string JRpcRequestParams();
        protected abstract string JRpcMethod();

        /// <summary>
        /// Reads line by line: the end of the output or an empty line returns null. A line that is
        /// not valid JSON is skipped.
        /// </summary>
        T ParseResult(string resultString)
        {
            using (StringReader reader = new StringReader(resultString))
            {
                string line;
                do
                {
                    line = reader.ReadLine();
                    if (String.IsNullOrEmpty(line))
                        return null;

                    dynamic result;
                    try
                    {
                        var ser = new JavaScriptSerializer();
                        result = ser.Deserialize<dynamic>(line);
                    }
                    catch
                    {
                        result = null;
                    }
                    // Only the reply whose integer id equals requestId is used; a non-integer id
                    // counts as 0.
                    if (result != null && (result["id"] is int ? (int)result["id"] : 0) == requestId)
                    {
                        IDictionary<string, object> error;
                        try
                        {
                            // A reply without an error entry makes the lookup throw, and that is
                            // turned into null, meaning success.
                            error = (IDictionary<string, object>) result["error"];
                        }
                        catch
                        {
                            error = null;
                        }
                        if (error != null)
                        {
                            var code = error["code"] is int ? (int)error["code"] : 0;
                            var message = error["message"] as string;
                            throw new JRpcError(code, message);
                        }
                        IDictionary<string, object> jRpcResult = result["result"];
                        return ParseJRpcResult(jRpcResult);
                    }
                } while (true);
            }
        }

        protected abstract T ParseJRpcResult(IDictionary<string,object> result);
    }
}

// Stand-in for the appliance helper udpconfc. It reads its devices from a text file instead of
// talking to appliances on the LAN.
//
// Device file: $UDPCONFC_DEVICES, or %APPDATA%/OfficeMaster/udpconfc/devices.txt. One device a
// line, fields separated by whitespace: serial interface ipv4-address netmask gateway password.
// Blank lines and lines starting with '#' are skipped; a missing file means no devices.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Web.Script.Serialization;

namespace com.priroza.udpconfc
{
    class Device
    {
        public int Line;
        public string Serial, Interface, Address, Mask, Gateway, Password;

        public override string ToString()
        {
            return String.Join(" ", Serial, Interface, Address, Mask, Gateway, Password);
        }
    }

    class RpcException : Exception
    {
        public RpcException(int code, string message) : base(message)
        {
            Code = code;
        }

        public int Code { get; private set; }
    }

    static class Program
    {
        static string devicesFile;
        static List<string> lines = new List<string>();
        static List<Device> devices = new List<Device>();

        static int Main(string[] args)
        {
            devicesFile = Environment.GetEnvironmentVariable("UDPCONFC_DEVICES");
            if (String.IsNullOrEmpty(devicesFile))
                devicesFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "OfficeMaster", "udpconfc", "devices.txt");

            if (args.Length == 2 && args[0] == "-s")
            {
                Console.Out.WriteLine(HandleRequest(args[1], Console.In.ReadLine()));
                return 0;
            }
            if (args.Length == 1 && args[0] == "-l")
            {
                // The real helper also queries these manually entered hosts; the stand-in only
                // reads them.
                while (Console.In.ReadLine() != null)
                {
                }
                LoadDevices();
                foreach (Device device in devices)
                    Console.Out.WriteLine(device.Serial + " " + device.Address);
                return 0;
            }
            Console.Error.WriteLine("usage: udpconfc -s SERIAL (JSON-RPC request on stdin) | udpconfc -l (host list on stdin)");
            return 1;
        }

        static void LoadDevices()
        {
            if (File.Exists(devicesFile))
                lines.AddRange(File.ReadAllLines(devicesFile));
            for (int i = 0; i < lines.Count; i++)
            {
                string line = lines[i].Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                    continue;
                string[] f = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (f.Length != 6)
                {
                    Console.Error.WriteLine("udpconfc: {0}:{1}: expected 6 fields, line skipped", devicesFile, i + 1);
                    continue;
                }
                devices.Add(new Device { Line = i, Serial = f[0], Interface = f[1], Address = f[2], Mask = f[3], Gateway = f[4], Password = f[5] });
            }
        }

        static string HandleRequest(string serial, string requestLine)
        {
            var ser = new JavaScriptSerializer();
            var reply = new Dictionary<string, object>();
            reply["jsonrpc"] = "2.0";
            reply["id"] = null;

            // Mono's parser accepts a line cut off inside an object or string, so the request is
            // parsed as the first item of [request,0]; a truncated line then fails or swallows
            // the trailing 0.
            Dictionary<string, object> request = null;
            try
            {
                var wrapped = ser.DeserializeObject("[" + requestLine + ",0]") as IList;
                if (wrapped != null && wrapped.Count == 2 && 0.Equals(wrapped[1]))
                    request = wrapped[0] as Dictionary<string, object>;
            }
            catch (Exception)
            {
                request = null;
            }
            try
            {
                if (request == null)
                    throw new RpcException(-32700, "parse error");
                object id;
                if (request.TryGetValue("id", out id))
                    reply["id"] = id;
                object method, parameters;
                request.TryGetValue("method", out method);
                request.TryGetValue("params", out parameters);
                reply["result"] = Call(serial, method as string, parameters as Dictionary<string, object> ?? new Dictionary<string, object>());
            }
            catch (RpcException e)
            {
                reply["error"] = new Dictionary<string, object> { { "code", e.Code }, { "message", e.Message } };
            }
            catch (Exception e)
            {
                reply["error"] = new Dictionary<string, object> { { "code", -32603 }, { "message", "internal error: " + e.Message } };
            }
            return ser.Serialize(reply);
        }

        static object Call(string serial, string method, Dictionary<string, object> parameters)
        {
            LoadDevices();
            Device device = devices.Find(d => d.Serial == serial);
            if (device == null)
                throw new RpcException(-32602, "unknown device " + serial);

            switch (method)
            {
                case "getVersion":
                    CheckPassword(device, parameters);
                    return new Dictionary<string, object> { { "serial", device.Serial }, { "version", "stand-in" }, { "interface", device.Interface } };

                case "getNetworkAddresses":
                    var address = new Dictionary<string, object> { { "itrf", device.Interface }, { "addr", device.Address }, { "mask", device.Mask }, { "gateway", device.Gateway } };
                    return new Dictionary<string, object> { { "serial", device.Serial }, { "interface", device.Interface }, { "ip4", new object[] { address } } };

                case "setNetworkAddresses":
                    CheckPassword(device, parameters);
                    string itrf = Param(parameters, "interface");
                    if (itrf != device.Interface)
                        throw new RpcException(-32602, "unknown interface " + itrf);
                    device.Address = ParseIPv4(Param(parameters, "ip4"), "ip4");
                    device.Mask = ParseIPv4(Param(parameters, "mask4"), "mask4");
                    lines[device.Line] = device.ToString();
                    File.WriteAllLines(devicesFile, lines);
                    return new Dictionary<string, object> { { "status", 0 } };

                default:
                    throw new RpcException(-32601, "unknown method " + method);
            }
        }

        static string Param(Dictionary<string, object> parameters, string name)
        {
            object value;
            return parameters.TryGetValue(name, out value) ? value as string : null;
        }

        static void CheckPassword(Device device, Dictionary<string, object> parameters)
        {
            if (Param(parameters, "password") != device.Password)
                throw new RpcException(-32001, "permission denied");
        }

        static string ParseIPv4(string text, string name)
        {
            IPAddress address;
            if (text == null || text.Split('.').Length != 4 || !IPAddress.TryParse(text, out address) || address.AddressFamily != AddressFamily.InterNetwork)
                throw new RpcException(-32602, "invalid " + name + " address " + text);
            return address.ToString();
        }
    }
}

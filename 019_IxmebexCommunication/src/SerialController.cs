using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;

using Ixmebex.Time;


/*

The SerialController class is used to generate objects used to access the available serial ports on the PC running GeoAccoustics.
When this object generates a port it gives it the relevent ITime object and if iWand is being used the relevant flag is set.
The available port list is made from a join between those ports reported by the Serialport.GetPortNames and ComPortNames call.
ComPortNames function looks for iWand's connecting in USB.
When an iWand port is found it is shown in the port string as ComX (iWand).

*/

namespace Ixmebex.Communication
{
    public class SerialController : MarshalByRefObject, ICommunicationsController
    {
        /// <summary>
        /// Required by the Remoting Service
        /// </summary>
        /// <returns></returns>
        public override object InitializeLifetimeService()
        {
            // Returning null gives the remoted object an infinite lease, so it is never collected
            // while clients hold it.
            return null;
        }

        /// <summary>Contructor used to create link between GeoAccoustics and serial port resources</summary>
        public SerialController()
        {
        }

        /// <summary>
        /// Generates a list of the available ports
        /// </summary>
        /// <returns>A list of port name strings</returns>
        public List<string> GetAvailablePorts()
        {
            List<string> cwList = new List<string>();
            List<string> cwListAll = new List<string>();
            string[] sListT;

            try
            {
                // A registry failure is logged and leaves cwList empty, so ports are still listed,
                // just without the (iWand) tag.
                cwList.AddRange(ComPortNames("2775", "0003"));
            }
            catch (Exception ex)
            {
                WindowsEvent.Log(ex);
            }

            try
            {
                // If this throws, cwListAll stays empty and an empty list is returned.
                sListT = Serialport.GetPortNames();
                cwListAll = sListT.ToList();

                // Every entry equal to a registry port name gets the tag. Duplicate registry
                // entries for the same port are harmless, because the second pass no longer
                // matches the already-tagged text.
                foreach (string sTemp in cwList)
                {
                    for (int i = 0; i < cwListAll.Count; i++)
                    {
                        if (sTemp == cwListAll[i])
                        {
                            cwListAll[i] = cwListAll[i] + " (iWand)";
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                WindowsEvent.Log(ex);
            }

            return cwListAll;
        }

        /// <summary>
        /// Generates a list of the available ports
        /// </summary>
        /// <param name="sPortType">Only used to flag Serial or Bluetooth</param>
        /// <returns>A list of port name strings</returns>
        public List<string> GetAvailablePorts(string sPortType)
        {
            List<string> cwList = new List<string>();

            try
            {
                cwList.AddRange(ComPortNames("2775", "0003"));
            }
            catch (Exception ex)
            {
                WindowsEvent.Log(ex);
            }

            // Any other type returns only the registry-found iWand ports, untagged. These can
            // repeat here, because the same port may also appear in GetPortNames. A null sPortType
            // throws.
            if ((sPortType.ToUpper() == "SERIAL") || (sPortType.ToUpper() == "TRIGGER"))
            {
                cwList.AddRange(Serialport.GetPortNames().ToList());
            }

            return cwList;
        }

        /// <summary>
        /// Generates an interface to a serial port object
        /// </summary>
        /// <param name="sPort">Name of the port, optionally tagged with (iWand) or (BlueTooth)</param>
        /// <param name="itp">Time provider given to the port</param>
        /// <returns>A serial port object that implements ICommunicationDevice</returns>
        public ICommunicationDevice GetPort(string sPort, ITimeProvider itp)
        {
            bool bWandFlag = false;

            // A port tagged either iWand or BlueTooth is opened in wand mode.
            if ((sPort.Contains("iWand")) ||
                sPort.Contains("BlueTooth"))
            {
                bWandFlag = true;
            }

            // The tag is stripped only with its leading space, so it must match the " (iWand)"
            // suffix added in GetAvailablePorts exactly.
            sPort = sPort.Replace(" (iWand)", "");
            sPort = sPort.Replace(" (BlueTooth)", "");

            return new StandardSerial(sPort, itp, bWandFlag);
        }

        /// <summary>
        /// Used to describe this resource provider
        /// </summary>
        /// <returns>String</returns>
        public override string  ToString()
        {
            return string.Format("RS232 Resource Provider");
        }


        /// <summary>
        /// Looks for the port numbers for PID/VIDs the USB serial ports
        /// </summary>
        /// <returns>String</returns>
        private List<string> ComPortNames(string VID, string PID)
        {
            // The dot matches any single separator character between the VID and PID parts, and
            // the ^ anchors the match to the start of the device key name. With "2775" and "0003"
            // the pattern is "^VID_2775.PID_0003".
            string pattern = string.Format("^VID_{0}.PID_{1}", VID, PID);
            System.Text.RegularExpressions.Regex _rx = new System.Text.RegularExpressions.Regex(pattern, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            List<string> comports = new List<string>();
            Microsoft.Win32.RegistryKey rk1 = Microsoft.Win32.Registry.LocalMachine;
            Microsoft.Win32.RegistryKey rk2 = rk1.OpenSubKey("SYSTEM\\CurrentControlSet\\Enum");

            // This walks Enum\<bus>\<device>\<instance>\Device Parameters. Only device keys that
            // match the VID/PID pattern are descended into.
            foreach (string s3 in rk2.GetSubKeyNames())
            {
                Microsoft.Win32.RegistryKey rk3 = rk2.OpenSubKey(s3);
                foreach (string s in rk3.GetSubKeyNames())
                {
                    if (_rx.Match(s).Success)
                    {
                        Microsoft.Win32.RegistryKey rk4 = rk3.OpenSubKey(s);
                        foreach (string s2 in rk4.GetSubKeyNames())
                        {
                            Microsoft.Win32.RegistryKey rk5 = rk4.OpenSubKey(s2);
                            Microsoft.Win32.RegistryKey rk6 = rk5.OpenSubKey("Device Parameters");
                            // Instance keys without a PortName value are skipped. A missing
                            // "Device Parameters" key leaves rk6 null, and the caught exception in
                            // the caller then drops every match found so far.
                            if ((string)rk6.GetValue("PortName") != null)
                            {
                                comports.Add((string)rk6.GetValue("PortName"));  
                            }
                        }
                    }
                }
            }

            return comports;
        }
    }
}

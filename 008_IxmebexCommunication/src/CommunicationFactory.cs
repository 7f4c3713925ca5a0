using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

using Ixmebex.UID;
using Ixmebex.Generic.DataTypes.Primitives;
using Ixmebex.Time;

namespace Ixmebex.Communication
{
    /// <summary>
    /// CommunicationFactory handles both SerialController and NavigationController objects. Both seem to
    /// implement the ICommunicationsController interface, and therefore can be treated in this system as equals.
    /// </summary>
    [Serializable]
    public class CommunicationFactory
    {
        #region Fields

        /// <summary>
        /// The ITimeProvider to be used to implement the time of events used in the system. This would 
        /// typically be the Time of Day.
        /// </summary>
        private ITimeProvider m_TimeProvider;

        /// <summary>
        /// Dictionary containing a mapping of ports to communications devices, e.g. serial ports.
        /// </summary>
        private Dictionary<string, ICommunicationDevice> m_CommunicationDevices = new Dictionary<string, ICommunicationDevice>();

        /// <summary>
        /// Dictionary containing a mapping of Devices to their corresponding Controllers. It is important to note that these 
        /// devices are containers for instruments, but are not the instruments themselves. Hence, this may include devices such 
        /// as Serial devices, or other more complex sensor hubs such as the NavigationSensorHub object.
        /// </summary>
        private Dictionary<DeviceUID, ICommunicationsController> m_CommunicationControllers = new Dictionary<DeviceUID, ICommunicationsController>();

        private DecimatedDelegate m_NavControllerPropertyChangedDelegate = new DecimatedDelegate("m_NavControllerPropertyChangedDelegate");
        private DecimatedDelegate m_NavControllerConnectedDelegate = new DecimatedDelegate("m_NavControllerConnectedDelegate");
        public DecimatedDelegate m_DeviceEventDelegate = new DecimatedDelegate("m_DeviceEventDelegate");
        public DecimatedDelegate m_DeviceAlarmDelegate = new DecimatedDelegate("m_DeviceAlarmDelegate");

        DeviceUID m_LodestarCommsUID = null;

        #endregion Fields

        #region Constructors


        /// <summary>
        /// Public constructor for CommunicationFactory
        /// </summary>
        /// <param name="itp">ITimeProvider object to use as the system reference for event time.</param>
        public CommunicationFactory(ITimeProvider itp)
        {
            m_TimeProvider = itp;
        }

        #endregion Constructors

        #region Methods


        #region External_Functions

		/// <summary>
		/// push existing comms device into LodestarController collection
		/// </summary>
		public void AddLodestarpassThroughCommunications( ICommunicationDevice iExternalCommsDevice )
		{
			// m_LodestarCommsUID is only set when a LodestarController is added. Until then the
			// indexer is called with a null key, which throws ArgumentNullException. If a
			// different UID was later removed from the dictionary, it throws KeyNotFoundException
			// instead.
			if (iExternalCommsDevice != null)
			{
					LodestarController lc = m_CommunicationControllers[m_LodestarCommsUID ] as LodestarController;
					if (lc != null)
						lc.AddLodestarComms( iExternalCommsDevice);


			}
			return;
		}
		/// <summary>
		/// remove existing comms device from LodestarController collection
		/// </summary>
		public void RemoveLodestarPassthroughCommunications( ICommunicationDevice iExternalCommsDevice )
		{
			if (iExternalCommsDevice != null)
			{
				// This has the same precondition as adding: a LodestarController must already be
				// registered, or the dictionary lookup throws.
				LodestarController lc = m_CommunicationControllers[m_LodestarCommsUID] as LodestarController;
				if (lc != null)
					lc.RemoveLodestarComms(iExternalCommsDevice);
	 
			}
			return ;
		}

		public void ClearLodestarPassthroughCommunications( )
		{
			// This throws if no LodestarController has been added, because the key is null or
			// absent.
			LodestarController lc = m_CommunicationControllers[m_LodestarCommsUID] as LodestarController;
			if (lc != null)
				lc.ClearLodestarController();

		}

        /// <summary>
        /// Returns a list of all available communications ports, as determined by 
        /// calling GetAvailablePorts() on all the device controllers.
        /// </summary>
        /// <returns>See summary.</returns>
        public List<string> GetAvailablePorts(bool bIncludePCPorts)
        {
            List<string> PortList = new List<string>();

            // Generate the list
            foreach (KeyValuePair<DeviceUID, ICommunicationsController> pair in m_CommunicationControllers)
            {
                // Hub and network ports are inserted at the front, and PC ports are appended. Each
                // later hub or network controller's ports therefore land ahead of earlier ones in
                // the list.
                if (pair.Value is INavigationController || pair.Value is EthernetController) 
                { 
                    PortList.InsertRange(0, pair.Value.GetAvailablePorts());
                }
                else if (bIncludePCPorts) 
                {
                    // Controllers here are read without a null check, unlike the typed overload. A
                    // null controller value would throw at this point.
                    PortList.AddRange(pair.Value.GetAvailablePorts());
                }
            }

            //  get the opened ports in the communications device list
            List<string> OpenPortList = m_CommunicationDevices.Keys.ToList();

            //  add the list of opened devices if they are not in the list
            foreach (KeyValuePair<string, ICommunicationDevice> pair in m_CommunicationDevices)
            {
                if (pair.Value != null)
                {
                    bool bAdd = true;

                    // Open serial devices are listed only when PC ports are requested. Other open
                    // devices are always listed, and a name already present is not added twice.
                    if (pair.Value is StandardSerial)
                    {
                        bAdd = bIncludePCPorts;
                    }

                    if (bAdd)
                    {
                        string sDeviceName = pair.Value.GetName();

                        //  add the port name if it does not exist in the list
                        if (!PortList.Contains(sDeviceName))
                        {
                            PortList.Add(sDeviceName);
                        }
                    }
                }
            }

            return PortList;
        }
        /// <summary>
        /// Returns a list of all available communications ports, as determined by 
        /// calling GetAvailablePorts() on all the device controllers.
        /// </summary>
        /// <returns>See summary.</returns>
        public List<string> GetAvailablePorts(string sPortType, bool bIncludePCPorts)
        {
            List<string> PortList = new List<string>();

            //  add the device controller port names listed by type
            foreach (KeyValuePair<DeviceUID, ICommunicationsController> pair in m_CommunicationControllers)
            {
                //  add the port name if the controller is valid
                if (pair.Value != null)
                {
                    if (pair.Value is INavigationController || pair.Value is EthernetController)
                    {
                        PortList.InsertRange(0, pair.Value.GetAvailablePorts(sPortType));
                    }
                    else if (bIncludePCPorts)
                    {
                        PortList.AddRange(pair.Value.GetAvailablePorts(sPortType));
                    }
                }
            }

            //  add the currently open devices by type
            foreach (KeyValuePair<string, ICommunicationDevice> pair in m_CommunicationDevices)
            {
                if (pair.Value != null)
                {
                    string sDevicePort = pair.Value.GetPortType();
                    string sDeviceName = pair.Value.GetName();
                    bool bAdd = true;

                    if (pair.Value is StandardSerial)
                    {
                        bAdd = bIncludePCPorts;
                    }

                    //  add the device name by type if not already in the list
                    if (bAdd && sDevicePort.ToUpper() == sPortType.ToUpper())
                    {
                        if (!PortList.Contains(sDeviceName))
                        {
                            PortList.Add(sDeviceName);
                        }
                    }
                }
            }

            return PortList;
        }

        /// <summary>
        /// Returns a list of strings of all available CommunicationControllers upon which ports can be attached. This is a list 
        /// of all CommunicationControllers currently owned by the CommunicationFactory, as opposed to a list of all CommunicationsControllers
        /// potentially available, as the CommunicationFactory does not know about the ones not yet requested.
        /// </summary>
        /// <returns>See summary</returns>
        public List<string> GetAvailableControllers()
        {
            List<string> ControllerList = new List<string>();

            foreach (KeyValuePair<DeviceUID, ICommunicationsController> pair in m_CommunicationControllers)
            {
                if (pair.Value != null)
                {
                    ControllerList.Add(pair.Value.ToString());
                }
            }

            return ControllerList;
        }
        /// <summary>
        /// Returns a list of all available communications controllers, as determined from
        /// all those currently reserved by the CommunicationFactory.
        /// </summary>
        /// <see cref="CommunicationFactory.GetAvailableControllers"/>
        /// <returns>See above.</returns>
        public List<ICommunicationsController> GetControllers()
        {
            List<ICommunicationsController> ControllerList = new List<ICommunicationsController>();

            foreach (KeyValuePair<DeviceUID, ICommunicationsController> pair in m_CommunicationControllers)
            {
                if (pair.Value != null)
                {
                    ControllerList.Add(pair.Value);
                }
            }

            return ControllerList;
        }
        /// <summary>
        /// Returns a list of all the NavControllerDeviceUIDs of the currently available NSHs.
        /// </summary>
        /// <returns>See summary.</returns>
        public List<NavControllerDeviceUID> GetNavControllerDeviceUIDs()
        {
            List<NavControllerDeviceUID> UIDList = new List<NavControllerDeviceUID>();

            foreach (KeyValuePair<DeviceUID, ICommunicationsController> pair in m_CommunicationControllers)
            {
                if (pair.Key is NavControllerDeviceUID)
                {
                    UIDList.Add(pair.Key as NavControllerDeviceUID);
                }
            }

            return UIDList;
        }

        /// <summary>
        /// Gets the ICommunicationDevice located at the sPort location specified if it currently already 
        /// exists in the CommunicationFactory list.
        /// </summary>
        /// <param name="sPort">String representing the port location, e.g. "COM1".</param>
        /// <returns>A reference to the ICommunicationDevice specified, or null if not found.</returns>
        public ICommunicationDevice GetDevice(String sPort)
        {
            ICommunicationDevice Device = null;
            // The null check on the dictionary is always true, so an unknown port goes to
            // GetDeviceAddRef. That creates the device and counts a reference for this caller,
            // which must later be released with ReleaseDevice. A port already present is returned
            // without touching its reference count.
            if ((m_CommunicationDevices != null) && !m_CommunicationDevices.TryGetValue(sPort, out Device))
            {
                Device = GetDeviceAddRef(sPort);
            }
            return Device;
        }

        /// <summary>
        /// Gets the ICommunicationDevice located at the sPort location specified. If the device does not exist in 
        /// the current list, it will create it and return it.
        /// </summary>
        /// <param name="sPort">String representing the port location.</param>
        /// <returns>A reference to the ICommunicationDevice specified, or null if not found.</returns>
        public ICommunicationDevice GetDeviceAddRef(String sPort)
        {
            ICommunicationDevice Device = null;
            // Each successful call adds one to ReferenceCount, whether it creates the device or
            // reuses it. The first caller of "COM1" leaves the count at 1 and a second caller
            // raises it to 2. Every call must be matched by one ReleaseDevice or
            // ReleaseDeviceDontClose, or the port is never closed.
            if (!(DeviceExists(sPort)))
            {
                // The controller is chosen by substring match on the port name. If no controller
                // claims the port, the result stays null, nothing is added, and the reference
                // count is not changed.
                ICommunicationsController Controller = GetControllerFromPort(sPort);

                // A failure inside the controller's GetPort is logged and swallowed. The caller
                // then gets null, and no dictionary entry or reference count is left behind.
                try
                {
                    //  create the device from the controller
                    if (Controller != null)
                    {
                        Device = Controller.GetPort(sPort, m_TimeProvider);
                        if (Device != null)
                        {
                            // The device is stored under the exact port string passed in. Later
                            // lookups and releases must use that same string, because dictionary
                            // keys match by ordinal case-sensitive comparison.
                            m_CommunicationDevices.Add(sPort, Device);
                        }
                    }
                }
                catch (Exception ex)
                {
                    WindowsEvent.Log(ex.ToString());
                }
            }
            else
            {
                Device = m_CommunicationDevices[sPort];
            }

            //  increment the reference count if a device exists
            if (Device != null)
            {
                Device.ReferenceCount++;
            }

            return Device;
        }

        /// <summary>
        /// Detach from the ICommunicationDevice associated with the sCommsDeviceName parameter. Will only remove the 
        /// ICommunicationDevice if there are no serial commands pending to the device.
        /// </summary>
        /// <param name="sCommsDeviceName"></param>
        /// <returns>True if successfully removed ICommunicationDevice, false otherwise.</returns>
        /// <seealso cref="ICommunicationDevice"/>
        public bool ReleaseDevice(String sCommsDeviceName)
        {
            //  return parameter initialized to false
            Boolean bReturn = false;

            //  a temporary reference to the device
            ICommunicationDevice Device = null;

            //  check if the device ID was passed in properly
            if (DeviceExists(sCommsDeviceName))
            {
                //  get the device
                Device = m_CommunicationDevices[sCommsDeviceName];

                //  check if the device exists, and is not in use
                if (Device != null)
                {
                    //  decrement the reference count with a check for negative.
                    //  The device will be removed if no more references exist.
                    Device.ReferenceCount--;

                    //  check if the device should be removed
                    if ((Device.ReferenceCount <= 0) && Device.Close())
                    {
                        //  Mark the device for deletion and remove it
                        m_CommunicationDevices[sCommsDeviceName] = null;
                        m_CommunicationDevices.Remove(sCommsDeviceName);
                        bReturn = true;
                    }
                }
            }

            return bReturn;
            
        }

        /// <summary>
        /// Release a device, but doesnt close it, used for usb internal virtual stuff where it is the same device
        /// </summary>
        /// <param name="sCommsDeviceName"></param>
        /// <returns></returns>
        public bool ReleaseDeviceDontClose(String sCommsDeviceName)
        {
            //  return parameter initialized to false
            Boolean bReturn = false;

            //  a temporary reference to the device
            ICommunicationDevice Device = null;

            //  check if the device ID was passed in properly
            if (DeviceExists(sCommsDeviceName))
            {
                //  get the device
                Device = m_CommunicationDevices[sCommsDeviceName];

                //  check if the device exists, and is not in use
                if (Device != null)
                {
                    //  decrement the reference count with a check for negative.
                    //  The device will be removed if no more references exist.
                    Device.ReferenceCount--;

                    //  check if the device should be removed
                    if ((Device.ReferenceCount <= 0))
                    {
                        //  Mark the device for deletion and remove it
                        m_CommunicationDevices[sCommsDeviceName] = null;
                        m_CommunicationDevices.Remove(sCommsDeviceName);
                        bReturn = true;
                    }
                }
            }

            return bReturn;

        }

        /// <summary>
        /// Creates an ICommunicationsController based off the ControllerID DeviceUID parameter provided.
        /// </summary>
        /// <param name="ControllerID">
        /// The DeviceUID to be associated with the controller. If a DeviceUID is not already in use,
        /// the CommunicationFactory will create a new controller of the type ControllerType based off this.
        /// </param>
        /// <returns>True if controller created, false if not.</returns>
        /// <seealso cref="DeviceUID"/>
        public bool AddController(ControllerType controllerType, DeviceUID ControllerID)
        {
            Boolean bAdded = false;

            //  add the controller if the key does not exist
            if (!(m_CommunicationControllers.Keys.Contains(ControllerID)))
            {
                //  create a controller based on the UID type
                switch (controllerType)
                {
                    case ControllerType.SerialController:
                        //  add new seial controller
                        m_CommunicationControllers.Add(ControllerID, new SerialController());
                        bAdded = true;
                        break;

                    case ControllerType.NetController:
                        //  add new ethernet controller
                        m_CommunicationControllers.Add(ControllerID, new EthernetController());
                        bAdded = true;
                        break;
						
					case ControllerType.LodestarController:
						//  add new lodestar controller
						m_LodestarCommsUID = ControllerID;
						m_CommunicationControllers.Add(ControllerID, new LodestarController());
						bAdded = true;
						break;


                    case ControllerType.NavigationController:
                        // A navigation hub is registered and subscribed to the factory's handlers,
                        // and bAdded reports whether it was stored.
                        INavigationController NavController = new Ixmebex.NSH.NavigationSensorHub(
                            (ControllerID as NavControllerDeviceUID),
                            m_TimeProvider,
                            new BaseDelegate(NavControllerConnectedHandler),
                            false);

                        if (NavController != null)
                        {
                            NavController.SubscribeTo_DeviceAlarms(new BaseDelegate(NavControllerAlarmUpdateHandler), 0);
                            NavController.SubscribeTo_DeviceEvents(new BaseDelegate(NavControllerEventUpdateHandler), 0);
                            NavController.SubscribeTo_NavControllerPropertyChanged(new BaseDelegate(NavControllerPropertyUpdateHandler), 0);
                            m_CommunicationControllers.Add(ControllerID, (ICommunicationsController)NavController);
                            bAdded = true;
                        }
                        break;
                }             
            }

            return bAdded;
        }

        /// <summary>
        /// Same functionality as AddController() with a ControllerType, except this function is applicable
        /// for a navigation sensor hub, since it needs to do a little extra work.
        /// </summary>
        /// <param name="item">the xmlelement containing the NSH parameters and configuration.</param>
        /// <param name="iNavigationController">The variable to store the navigation sensor hub in.</param>
        /// <returns>True/false for success or failure to add.</returns>
        public bool AddController(System.Xml.XmlElement item, out INavigationController iNavigationController)
        {
            Boolean bAdded = false;

            // The first "UID" descendant is used as the key for the duplicate check. If the
            // element has none, GenerateUIDFromXML receives null.
            XmlElement element = item.GetElementsByTagName("UID")[0] as XmlElement;
            DeviceUID ControllerID = BaseUID.GenerateUIDFromXML(element) as DeviceUID;

            // The hub is built and loaded before the duplicate check. When the UID is already
            // present, the loaded hub is returned through the out parameter but is neither stored
            // nor subscribed.
            iNavigationController = new Ixmebex.NSH.NavigationSensorHub(null, m_TimeProvider, new BaseDelegate(NavControllerConnectedHandler), false);

            //  add the controller if the key does not exist
            if (iNavigationController != null)
            {
                iNavigationController.Load(item);

                if (!(m_CommunicationControllers.Keys.Contains(ControllerID)))
                {
                    // The key stored is the hub's own UID after Load, not ControllerID. The
                    // duplicate check is only meaningful when the two agree.
                    m_CommunicationControllers.Add(iNavigationController.UID, iNavigationController);

                    iNavigationController.SubscribeTo_DeviceAlarms(new BaseDelegate(NavControllerAlarmUpdateHandler), 0);
                    iNavigationController.SubscribeTo_DeviceEvents(new BaseDelegate(NavControllerEventUpdateHandler), 0);
                    iNavigationController.SubscribeTo_NavControllerPropertyChanged(new BaseDelegate(NavControllerPropertyUpdateHandler), 0);

                    bAdded = true;
                }
            }

            return bAdded;
        }

        /// <summary>
        /// Removes the navigation controller from the CommunicationFactory list.
        /// </summary>
        /// <param name="ControllerID">
        /// The DeviceUID to be associated with the controller. If a DeviceUID is not already in use,
        /// the controller already exists.
        /// </param>
        /// <returns>True if controller removed, false if not.</returns>
        /// <seealso cref="DeviceUID"/>
        public bool RemoveController(DeviceUID ControllerID)
        {
            Boolean bRemoved = false;

            try
            {
                //  remove the controller if it exists
                if (m_CommunicationControllers.Keys.Contains(ControllerID))
                {
                    // Only navigation controllers are removed. Serial, network and Lodestar
                    // controllers stay in place and the method returns false for them.
                    INavigationController NavController = GetCommunicatonsController(ControllerID) as INavigationController;

                    if (NavController != null)
                    {
                        // Unsubscribing uses new BaseDelegate instances, so removal relies on
                        // delegate equality by target and method rather than on the original
                        // instance.
                        NavController.UnSubscribeTo_NavControllerPropertyChanged(new BaseDelegate(
                                NavControllerPropertyUpdateHandler));
                        NavController.UnSubscribeTo_DeviceAlarms(new BaseDelegate(
                                NavControllerAlarmUpdateHandler));
                        NavController.UnSubscribeTo_DeviceEvents(new BaseDelegate(
                                NavControllerEventUpdateHandler));
                        NavController.UnSubscribeTo_NavControllerConnected(new BaseDelegate(
                                NavControllerConnectedHandler));

                        if (m_CommunicationControllers.Remove(ControllerID))
                        {
                            bRemoved = true;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                WindowsEvent.Log(e);
            }

            return bRemoved;

        }

        /// <summary>
        /// Check if an ICommunicationDevice with name sDeviceName is already in our list of reserved
        /// communications devices of the CommunicationFactory.
        /// </summary>
        /// <param name="sDeviceName">Device name to check against.</param>
        /// <returns>True if the device exists.</returns>
        private bool DeviceExists(String sDeviceName)
        {
            return m_CommunicationDevices.Keys.Contains(sDeviceName);
        }
        #endregion External_Functions

        #region Internal_Functions

        /// <summary>
        /// Returns the ICommunicationsController that should be attached to port sPort, if one
        /// currently already exists in the factory.
        /// </summary>
        /// <param name="sPort">The port to which the device exists.</param>
        /// <returns>The ICommunicationsController for the port, or null if not found.</returns>
        private ICommunicationsController GetControllerFromPort(String sPort)
        {
            Boolean bPortFound = false;
            ICommunicationsController FoundController = null;

            foreach (KeyValuePair<DeviceUID, ICommunicationsController> pair in m_CommunicationControllers)
            {
                if (bPortFound)
                {
                    break;
                }

                if (pair.Value != null)
                {
                    List<String> sControllerPorts = pair.Value.GetAvailablePorts();
                    foreach (String sTempPort in sControllerPorts)
                    {
                        // The requested port only has to contain the controller's port name. This
                        // means "COM1" also matches "COM10", and the first controller in
                        // dictionary order wins.
                        if (!string.IsNullOrEmpty(sTempPort) && sPort.Contains(sTempPort))
                        {
                            FoundController = pair.Value;
                            bPortFound = true;
                            break;
                        }
                    }

                    if (sPort.Contains(":") && pair.Value is EthernetController)
                    {
                        FoundController = pair.Value;
                        break;
                    }
                }
            }

            return FoundController;
        }

        /// <summary>
        /// Returns the ICommunications controller associated with the DeviceUID parameter passed in.
        /// </summary>
        /// <param name="ControllerID">
        /// The DeviceUID used to identify the controller.
        /// </param>
        /// <returns>See summary</returns>
        /// <seealso cref="DeviceUID"/>
        public ICommunicationsController GetCommunicatonsController(DeviceUID ControllerID)
        {
            ICommunicationsController controller = null;

            foreach (KeyValuePair<DeviceUID, ICommunicationsController> pair in m_CommunicationControllers)
            {
                // UIDs are compared with the == operator, not with the dictionary's key equality.
                // This finds a controller only if DeviceUID defines == or the same instance is
                // passed.
                if (pair.Key == ControllerID)
                {
                    controller = pair.Value;
                    break;
                }
            }

            return controller;
        }

        public INavigationController GetFirstNavigationController()
        {
            //  return the empty controller if the collection is empty
            INavigationController FirstNavController = null;

            foreach (KeyValuePair<DeviceUID, ICommunicationsController> controller in m_CommunicationControllers)
            {
                // "First" means first in dictionary enumeration order. That order is not
                // guaranteed to follow insertion once entries have been removed.
                if (controller.Key is NavControllerDeviceUID)
                {
                    FirstNavController = controller.Value as INavigationController;
                    break;
                }
            }

            return FirstNavController;
        }


        #endregion Internal_Functions

        #region Save_Load Functions

        /// <summary>
        /// Looks for all INavigationControllers in the system, and saves off their state in XML format.
        /// </summary>
        /// <param name="doc">The XML document containing the NavigationSensorHubs to be saved.</param>
        /// <param name="e">The parent element of the document representing the Navigation Sensor Hubs.</param>
        /// <returns>True for success.</returns>
        public bool Save(XmlDocument doc, XmlElement e)
        {
            // add element
            XmlElement Comms_element = doc.CreateElement("NSHs");
            e.AppendChild(Comms_element);

            // add all Navigations
            foreach (KeyValuePair<DeviceUID, ICommunicationsController> pair in m_CommunicationControllers)
            {
                if (pair.Key is NavControllerDeviceUID)
                {
                    INavigationController NavController = pair.Value as INavigationController;
                    if (NavController != null)
                    {
                        // Each hub element is named after its runtime type's full name. This must
                        // be a valid XML name, or CreateElement throws.
                        XmlElement element = doc.CreateElement(NavController.GetType().ToString());
                        NavController.Save(doc, element);
                        Comms_element.AppendChild(element);
                    }
                }
            }

            return true;
        }

        public bool GetTemplateData(XmlDocument doc, XmlElement e)
        {
            // add element
            XmlElement Comms_element = doc.CreateElement("NSHs");
            e.AppendChild(Comms_element);

            // add all Navigations
            foreach (KeyValuePair<DeviceUID, ICommunicationsController> pair in m_CommunicationControllers)
            {
                if (pair.Key is NavControllerDeviceUID)
                {
                    INavigationController NavController = pair.Value as INavigationController;
                    if (NavController != null)
                    {
                        // Only hubs flagged through SetAsTemplate are written here. An empty NSHs
                        // element is still appended when none are flagged.
                        if (NavController.ConfigDataItem)
                        {
                            XmlElement element = doc.CreateElement(NavController.GetType().ToString());
                            NavController.Save(doc, element);
                            Comms_element.AppendChild(element);
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Removes all controllers of the type of UID type uidType from the Comms device list.
        /// </summary>
        /// <param name="uidType">The type of device UID to remove.</param>
        private void RemoveControllersOfType(Type uidType)
        {
            List<DeviceUID> ControllersToRemove = new List<DeviceUID>();

            foreach (KeyValuePair<DeviceUID, ICommunicationsController> pair in m_CommunicationControllers)
            {
                // The match uses the exact runtime type, so UIDs of subclasses of uidType are not
                // removed.
                if (pair.Key.GetType() == uidType)
                {
                    ControllersToRemove.Add(pair.Key);
                }
            }

            foreach (DeviceUID deviceID in ControllersToRemove)
            {
                RemoveController(deviceID);
            }
        }

        /// <summary>
        /// Loads the NavigationSensorHubs from the specified xml element into the CommunicationFactory.
        /// </summary>
        /// <param name="e">An XmlElement containing the previously saved NSHs.</param>
        /// <returns>Always false.</returns>
        public bool Load(XmlElement e)
        {
            // bSuccess is never changed, so this always returns false whatever is loaded.
            bool bSuccess = false;

            //  remove all controllers of type NavControllerDeviceUID.
            RemoveControllersOfType(typeof(NavControllerDeviceUID));

            //  load in and create new NSHs
            XmlNodeList NavigationList = e.ChildNodes;
            if (NavigationList != null)
            {
                // Every child is cast to XmlElement. A comment or text node among the children
                // throws InvalidCastException outside the try block.
                foreach (XmlElement item in NavigationList)
                {
                    INavigationController NavController; 
                    try
                    {
                        //  a null ID will trigger an auto-generated ID in the Navigation Sensor Hub itself.
                        NavController = new Ixmebex.NSH.NavigationSensorHub(
                            null,
                            m_TimeProvider,
                            new BaseDelegate(NavControllerConnectedHandler),
                            false);

                        if (NavController != null)
                        {
                            NavController.SubscribeTo_DeviceAlarms(new BaseDelegate(NavControllerAlarmUpdateHandler), 0);
                            NavController.SubscribeTo_DeviceEvents(new BaseDelegate(NavControllerEventUpdateHandler), 0);
                            NavController.SubscribeTo_NavControllerPropertyChanged(new BaseDelegate(NavControllerPropertyUpdateHandler), 0);
                            // This subscribes the factory's connected handler a second time, on
                            // top of the one given to the constructor. Loaded hubs may therefore
                            // fire the connected notification twice.
                            NavController.SubscribeTo_NavControllerConnected(new BaseDelegate(NavControllerConnectedHandler), 0);

                            NavController.Load(item);

                            // A loaded UID that is already present makes Add throw. The catch then
                            // logs it as an unrecognised device and skips that hub.
                            m_CommunicationControllers.Add(NavController.UID, NavController);
                        }
                    }
                    catch (Exception ex)
                    {
                        // This exception occurs when a CommsDevice in the file is not recognized by this version.
                        WindowsEvent.Log(ex, "Tried to load a CommsDevice that was not recognized in this version.");
                    }
                }   
            }

            return bSuccess;
        }



        /// <summary>
        /// Updates and merges the XML dataitem provided with any Navigation Sensor Hubs currently 
        /// loaded in the Communications Factory. If non Navigation Sensor hubs are found, they are
        /// created and added but not saved to file until the next Save().
        /// </summary>
        /// <param name="e">The XML data item containing the Navigation Sensor Hubs.</param>
        public void Update(XmlElement e)
        {

            //  load in and create new NSHs
            XmlNodeList NavigationList = e.ChildNodes;
            if (NavigationList != null)
            {

                foreach (XmlElement item in NavigationList)
                {
                    // An item's UID decides the outcome: a match updates the existing hub in
                    // place, and anything else creates a new hub. A missing "UID" element makes
                    // the lookup receive a null UID.
                    XmlElement xmlUID = item.GetElementsByTagName("UID")[0] as XmlElement;
                    DeviceUID nNavContrUID = BaseUID.GenerateUIDFromXML(xmlUID) as DeviceUID;

                    //  if the NSH was loaded prereviously, attempt to update it
                    //  instead of recreating it.
                    INavigationController NavController = GetCommunicatonsController(nNavContrUID) as INavigationController;

                    if (NavController != null)
                    {

                        NavController.Update(item);


                    }
                    // if they did not exist create them.
                    else
                    {
                        //  a null ID will trigger an auto-generated ID in the Navigation Sensor Hub itself.
                        NavController = new Ixmebex.NSH.NavigationSensorHub(
                            null,
                            m_TimeProvider,
                            new BaseDelegate(NavControllerConnectedHandler),
                            false);

                        if (NavController != null)
                        {
                            NavController.SubscribeTo_DeviceAlarms(new BaseDelegate(NavControllerAlarmUpdateHandler), 0);
                            NavController.SubscribeTo_DeviceEvents(new BaseDelegate(NavControllerEventUpdateHandler), 0);
                            NavController.SubscribeTo_NavControllerPropertyChanged(new BaseDelegate(NavControllerPropertyUpdateHandler), 0);
                            NavController.SubscribeTo_NavControllerConnected(new BaseDelegate(NavControllerConnectedHandler), 0);


                            NavController.Load(item);
                            // Add throws here if the new hub's loaded UID matches a key that the
                            // update lookup missed. There is no catch in this method, unlike Load.
                            m_CommunicationControllers.Add(NavController.UID, NavController);
                        }
                    }

                }
            }
        }

        public void SetAsTemplate(bool bTemplate)
        {
            foreach (KeyValuePair<DeviceUID, ICommunicationsController> pair in m_CommunicationControllers)
            {
                if (pair.Key is NavControllerDeviceUID)
                {
                    INavigationController NavController = pair.Value as INavigationController;
                    if (NavController != null)
                    {
                        NavController.ConfigDataItem = bTemplate;
                    }
                }
            }
        }


        /// <summary>
        /// Returns bool whether or not there is a NSH that should be saved as config data.
        /// </summary>
        /// <returns>Bool whether or not there is a NSH that should be saved as config data.</returns>
        public bool ContainsTemplateData()
        {
            bool bReturn = false;

            foreach (KeyValuePair<DeviceUID, ICommunicationsController> pair in m_CommunicationControllers)
            {
                if (pair.Key is NavControllerDeviceUID)
                {
                    INavigationController NavController = pair.Value as INavigationController;
                    if (NavController != null)
                    {
                        if (NavController.ConfigDataItem)
                        {
                            // The loop continues after a match, but the result is simply true if
                            // any hub has ConfigDataItem set, and false when there are no hubs.
                            bReturn = true;
                        }
                    }
                }
            }

            return bReturn;
        }

        #endregion Save_Load Functions

        #region Convert_Functions

        /// <summary>
        /// Returns the Enum PortType associated with the port passed in.
        /// </summary>
        /// <param name="sPort">The port location to convert to PortType</param>
        /// <returns>The Enum PortType exported from the input string.</returns>
        /// <seealso cref="PortType"/>
        private PortType GetPortType(String sPort)
        {
            //  default to seial because ICommunicationDevices are based off COMx or serial
            PortType eReturn = PortType.Unknown;

            // Any name containing "NSH Port" is a hub serial port, and everything else counts as
            // standard serial. Unknown is never returned.
            if (sPort.Contains("NSH Port"))
            {
                eReturn = PortType.NCUSerial;
            }
            else
            {
                eReturn = PortType.StandardSerial;
            }

            return eReturn;
        }

        #endregion Convert_Functions

        #region Subscriber Functions

        /// <summary>
        /// Subscribe to know when a NavigationSensorHub has successfully connected.
        /// </summary>
        /// <param name="handler">The BaseDelegate hander to called when this occurs.</param>
        /// <param name="nMaxNotifyRateMs">The notification timing.</param>
        /// <returns>True for success.</returns>
        public bool SubscribeTo_NavControllerConnected(BaseDelegate handler, long nMaxNotifyRateMs)
        {
            bool bSuccess = false;

            // The delegates are assigned at construction and never cleared, so these checks always
            // pass and subscribing always returns true.
            if (m_NavControllerConnectedDelegate != null)
            {
                m_NavControllerConnectedDelegate.SubscribeTo(handler, nMaxNotifyRateMs);
                bSuccess = true;
            }

            return bSuccess;
        }

        public void UnSubscribeTo_NavControllerConnected(BaseDelegate handler)
        {
            if (m_NavControllerConnectedDelegate != null)
            {
                m_NavControllerConnectedDelegate.UnSubscribeTo(handler);
            }
        }

        /// <summary>
        /// Subscribes the submitted handler to be notified when a change to a property in any NSH has occurred.
        /// </summary>
        /// <param name="handler">The BaseDelegate to notify.</param>
        /// <param name="nMaxNotifyRateMs">The max notification rate in ms.</param>
        /// <returns>True for success.</returns>
        public bool SubscribeTo_NavControllerPropertyChanged(BaseDelegate handler, long nMaxNotifyRateMs)
        {
            bool bSuccess = false;

            if (m_NavControllerPropertyChangedDelegate != null)
            {
                m_NavControllerPropertyChangedDelegate.SubscribeTo(handler, nMaxNotifyRateMs);
                bSuccess = true;
            }

            return bSuccess;
        }
        /// <summary>
        /// Unsubscribe from the NavController property changed delegate.
        /// </summary>
        /// <param name="handler">See Subscribe Method above.</param>
        public void UnSubscribeTo_NavControllerPropertyChanged(BaseDelegate handler)
        {
            if (m_NavControllerPropertyChangedDelegate != null)
            {
                m_NavControllerPropertyChangedDelegate.UnSubscribeTo(handler);
            }
        }

        /// <summary>
        /// Subscribe to know when a sensor has updated it's alarms.
        /// </summary>
        /// <param name="DeviceAlarmHandler">The BaseDelegate hander to called when this occurs.</param>
        /// <param name="nMaxNotifyRate">The notification timing.</param>
        /// <returns>True for success.</returns>
        public bool SubscribeTo_DeviceAlarms(
            BaseDelegate DeviceAlarmHandler,
            long nMaxNotifyRate)
        {

            bool bSubscribed = false;

            if (m_DeviceAlarmDelegate != null)
            {
                m_DeviceAlarmDelegate.SubscribeTo(DeviceAlarmHandler, nMaxNotifyRate);
                bSubscribed = true;
            }

            return bSubscribed;
        }
        /// <summary>
        /// Subscribe to know when a sensor has updated it's events.
        /// </summary>
        /// <param name="DeviceEventHandler">The BaseDelegate hander to called when this occurs.</param>
        /// <param name="nMaxNotifyRate">The notification timing.</param>
        /// <returns>True for success.</returns>
        public bool SubscribeTo_DeviceEvents(
            BaseDelegate DeviceEventHandler,
            long nMaxNotifyRate)
        {
            bool bSubscribed = false;

            if (m_DeviceEventDelegate != null)
            {
                m_DeviceEventDelegate.SubscribeTo(DeviceEventHandler, nMaxNotifyRate);
                bSubscribed = true;
            }

            return bSubscribed;
        }

        /// <summary>
        /// UnSubscribe to know when a sensor has updated it's alarms.
        /// </summary>
        /// <param name="DeviceAlarmHandler">The BaseDelegate hander to called when this occurs.</param>
        public void UnSubscribeTo_DeviceAlarms(
            BaseDelegate DeviceAlarmHandler)
        {

            if (m_DeviceAlarmDelegate != null)
            {
                m_DeviceAlarmDelegate.UnSubscribeTo(DeviceAlarmHandler);
            }
        }

        /// <summary>
        /// UnSubscribe to know when a sensor has updated it's events.
        /// </summary>
        /// <param name="DeviceEventHandler">The BaseDelegate hander to called when this occurs.</param>
        public void UnSubscribeTo_DeviceEvents(
            BaseDelegate DeviceEventHandler)
        {
            if (m_DeviceEventDelegate != null)
            {
                m_DeviceEventDelegate.UnSubscribeTo(DeviceEventHandler);
            }
        }


        #endregion Subscriber Functions

        #region Event_Handlers

        /// <summary>
        /// Handles all Navigation Sensor Hub Property Changed events adn notifies registered subscribers.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="ea">The event arguments.</param>
        public void NavControllerPropertyUpdateHandler(object sender, EventArgs ea)
        {
            if (m_NavControllerPropertyChangedDelegate != null)
            {
                // The factory re-fires each hub notification through its own decimated delegate.
                // Subscribers get the original hub as sender, throttled by their own maximum rate.
                m_NavControllerPropertyChangedDelegate.Fire(sender, ea);
            }
        }

        /// <summary>
        /// Handles when a Navigation Sensor Hub has connected and notifies subscribers.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="ea">The event arguments.</param>
        public void NavControllerConnectedHandler(object sender, EventArgs ea)
        {
            if (m_NavControllerConnectedDelegate != null)
            {
                m_NavControllerConnectedDelegate.Fire(sender, ea);
            }
        }

        /// <summary>
        /// This forwards hub alarms to factory subscribers, keeping the hub as sender.
        /// </summary>
        public void NavControllerAlarmUpdateHandler(object sender, EventArgs ea)
        {
            if (m_DeviceAlarmDelegate != null)
            {
                m_DeviceAlarmDelegate.Fire(sender, ea);
            }
        }

        /// <summary>
        /// Handles when a Navigation Sensor Hub has an event to update and notifies subscribers.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="ea">The event arguments.</param>
        public void NavControllerEventUpdateHandler(object sender, EventArgs ea)
        {
            if (m_DeviceEventDelegate != null)
            {
                m_DeviceEventDelegate.Fire(sender, ea);
            }
        }

        #endregion Event_Handlers
        #endregion Methods
    }

    #region Enums

    [Serializable]
    public enum ControllerType
    {
        SerialController,
        NavigationController,
        NetController,
		LodestarController
    }

    [Serializable]
    public enum PortType
    {
        /// <summary>
        /// Unknown is -1, so the zero default of a PortType field is StandardSerial, not Unknown.
        /// </summary>
        Unknown = -1,
        StandardSerial = 0,
        NCUSerial = 1
    }

    #endregion Enums

}

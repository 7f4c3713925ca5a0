using System;
using System.Collections.Generic;
using System.IO.Ports;

using Ixmebex.Time;

namespace Ixmebex.Communication
{
    /// <summary>Raised with a ReceivedDataEventArgs for each chunk of data a port receives.</summary>
    public delegate void ReceiveData(object sender, EventArgs e);

    /// <summary>Raised when a port's connection is made.</summary>
    public delegate void Connected(object sender, EventArgs e);

    /// <summary>
    /// Link state of a port. Callers spell the states three ways; the spellings of one state share
    /// its value.
    /// </summary>
    public enum ConnectionStatus
    {
        UnknownStatus = -1,
        eNOT_CONNECTED = 0,
        DISCONNECTED = eNOT_CONNECTED,
        Closed = eNOT_CONNECTED,
        eCONNECTION_IN_PROGRESS = 1,
        eCONNECTED = 2,
        CONNECTED = eCONNECTED,
        Connected = eCONNECTED,
        eERROR = 3
    }

    /// <summary>Power that a port can supply to the connected unit.</summary>
    public enum Voltages
    {
        Off,
        V24,
        V48
    }

    /// <summary>Use of a port: a data line, or a trigger line (see SerialController's "SERIAL"/"TRIGGER").</summary>
    public enum PortFunction
    {
        Serial,
        Trigger
    }

    public enum DataParityStop
    {
        None
    }

    /// <summary>
    /// A communication port: serial, UDP, TCP, SSH or the Nano dock. Received data arrives through
    /// ReceiveData handlers as ReceivedDataEventArgs.
    /// </summary>
    public interface ICommunicationDevice
    {
        void Flush();
        string GetName();
        string GetPortType();
        ConnectionStatus Connected { get; }
        bool SendBreak(int nBreakLengthMs);
        void SetBreakState(bool bOn);
        void RtsEnable(bool bOn);
        bool Transmit(byte[] bData);
        bool Transmit(byte[] bData, int nTimeoutms);
        bool SubscribeForReception(ReceiveData RXDataHandler);
        bool UnSubscribeForReception(ReceiveData RXDataHandler);
        void SubscribeForIsConnected(Connected ConnectedHandler);
        void UnSubscribeForIsConnected(Connected ConnectedHandler);
        bool Close();
        void SetHandshaking(Handshake eHandShake);
        void SetPortFunction(PortFunction ePortFunction);
        bool SetTriggerType(bool bPositive);
        bool SetTriggerLength(int nLengthMicroseconds);
        bool SetPortVoltage(Voltages eVoltage, bool bOverridePermanentPower = false);
        bool SetTriggerPortAssociation(string sName);
        void Reconnect();
        int ReferenceCount { get; set; }
        int BaudRate { get; set; }
        int Databits { get; set; }
        Parity Parity { get; set; }
        StopBits Stopbits { get; set; }
        Handshake FlowControl { get; set; }
    }

    /// <summary>A source of ports of one kind (serial, Ethernet, navigation hub).</summary>
    public interface ICommunicationsController
    {
        List<string> GetAvailablePorts();
        List<string> GetAvailablePorts(string sPortType);
        ICommunicationDevice GetPort(string sPort, ITimeProvider itp);
    }
}

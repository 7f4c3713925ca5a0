using System;
using System.Runtime.InteropServices;
using Ixmebex.Communication;

namespace Bootloader
{
    //Interface requirements of a bootloader
    public interface IBootloader
    {
        //Version of IBootloader interface implemented
        string GetIBootloaderVersion();

        //The current bootloader host software version
        string GetBootLoaderVersion(ICommunicationDevice commsdevice);

		//Get the application version number from the bootloader
		[return: MarshalAs(UnmanagedType.U1)]
		bool GetApplicationDetails(ref string[] szAppDetails, ref int[] nLength, ref int[] nCRC, ref int nActiveSlot, ICommunicationDevice commsdevice);

		//Downloads an application image to the specified slot
        [return: MarshalAs(UnmanagedType.U1)]
        bool DownloadApplication(int slotnumber, string filename, ICommunicationDevice commsdevice);

		//Cancel the download operations
		[return: MarshalAs(UnmanagedType.U1)]
		bool CancelDownloadOperations();

		//Set the download baud rate
        [return: MarshalAs(UnmanagedType.U1)]
        bool SetDownloadBaudRate(int nBaudRate);

		//Should a user wish to get diagnostic information from the Bootloader dll
		//then they should call this function
		[return: MarshalAs(UnmanagedType.U1)]
		bool SubscribeForProgress(ReceiveData RXDataHandler);

		//Unsubscribe from the progress notification event
		[return: MarshalAs(UnmanagedType.U1)]
		bool UnSubscribeForProgress(ReceiveData RXDataHandler);

		//Should a user wish to get diagnostic information from the Bootloader dll
		//then they should call this function
		[return: MarshalAs(UnmanagedType.U1)]
		bool SubscribeForStatus(ReceiveData RXDataHandler);

		//Unsubscribe from the status notification event
		[return: MarshalAs(UnmanagedType.U1)]
		bool UnSubscribeForStatus(ReceiveData RXDataHandler);

		//Erases an application slot
        [return: MarshalAs(UnmanagedType.U1)]
        bool EraseApplication(int slotnumber, ICommunicationDevice commsdevice);

        //Sets the specified slot to be run on application invoke
        [return: MarshalAs(UnmanagedType.U1)]
        bool SetRunningApplication(int slotnumber, ICommunicationDevice commsdevice);

		//Helper method for users to return version from an application hex image
		string GetFileVersion(string szFilename);

		//Updates the Bootloader
		[return: MarshalAs(UnmanagedType.U1)]
		bool UpdateBootloader(string key, string Filename, ICommunicationDevice commsdevice);
	}
}

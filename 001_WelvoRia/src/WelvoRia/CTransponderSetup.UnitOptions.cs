using System;
using System.Windows.Forms;
#if !PocketPC
using System.Drawing.Drawing2D;
#else
using OpenNETCF.Windows.Forms;
#endif

namespace WelvoRia
{
    public partial class CTransponderSetup : UserControl
    {
        void m_DASCalOffClick(object sender, EventArgs e)
        {
            DASCalOnOff(false);
        }

        void m_DASCalOnClick(object sender, EventArgs e)
        {
            DASCalOnOff(true);
        }

        void m_TATDisplayChanged(object sender, EventArgs e)
        {
            CCSCommand localCommand = m_LastCSCommand;
            string tatString = m_TATDisplay.Text;
            m_szUnitSettingsTAT = tatString;
            int tatvalue = 0;
            int.TryParse(tatString, out tatvalue);
            if (localCommand != null)
            {
                if (tatvalue != localCommand.nTAT)
                    m_bUpdateTAT = true;
            }
        }

        void m_GC6OnClick(object sender, EventArgs e)
        {
            GC6OnOff(true);
        }

        void m_GC6OffClick(object sender, EventArgs e)
        {
            GC6OnOff(false);
        }

       
        void m_PPRModesChanged(object sender, EventArgs e)
        {
            int tempppr=0;

            if (m_PPRModes.Text == "NONE")
                tempppr = 0;
            else if (m_PPRModes.Text == "Depth")
                tempppr = 1;
            else if (m_PPRModes.Text == "Inclinometer")
                tempppr = 2;

            CCSCommand localCommand = m_LastCSCommand;
            if (localCommand != null)
            {
                if (tempppr != localCommand.nPPR)
                {
                    m_szUnitSettingsPPR = tempppr.ToString();
                    m_bUpdatePPR = true;
                }
            }
        }

        void m_SensorTestClick(object sender, EventArgs e)
        {
            m_nSensorRetryTick = 10;
            CCommsTelegram sensorsscan = new CCommsTelegram("SENS");
            CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT, sensorsscan);
            m_nHoldOffTick = 1;
        }

        void m_CheckHardwareClick(object sender, EventArgs e)
        {
            m_CheckHardwarePassFail.Text = "";
            CCommsTelegram checkhardware = new CCommsTelegram("CKHW");
            CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT, checkhardware);
            m_nHoldOffTick = 1;
        }

        void m_BatteryConnectClick(object sender, EventArgs e)
        {
            if (m_BatteryConnect.Text == "Disconnect")
            {
                if (m_szUnitSettingsUID != "")
                {
                    CCommsTelegram connectbattery = new CCommsTelegram("SC:U" + m_szUnitSettingsUID + ",DIS1");
                    CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT, connectbattery);
                }
                m_nHoldOffTick = 1;
            }
            else
            {
                if (m_szUnitSettingsUID != "")
                {
                    CCommsTelegram connectbattery = new CCommsTelegram("SC:U" + m_szUnitSettingsUID + ",DIS0");
                    CEventMediator.GetInstance().PostEvent(CMediatorEvent.EVENT_SEND_TELEGRAM_CURRENT_PORT, connectbattery);
                }
                m_nHoldOffTick = 1;
            }
        }
    }
}

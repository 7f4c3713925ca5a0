/*
 * CRadarControl forwards its object calls and info-text properties to m_NAVChart and returns its
 * results unchanged. m_NAVChart must be assigned before any of these members is used, or each call
 * throws NullReferenceException.
 */
namespace WelvoRia {
    /// <summary>
    /// The radar control's calls, passed on to its NavChartControl.
    /// </summary>
    public partial class CRadarControl {
        /// <summary>
        /// The bool is whatever the chart returns for adding an object with this UID, parent UID,
        /// type, name and position.
        /// </summary>
        public bool AddObject(int nUID, int nParentUID, int nType, string sName, double dPositionX, double dPositionY) {
            return m_NAVChart.AddObject(nUID, nParentUID, nType, sName, dPositionX, dPositionY);
        }
        /// <summary>
        /// Clears every object from the chart; the result is the chart's.
        /// </summary>
        public bool RemoveAllObjects() { return m_NAVChart.RemoveAllObjects(); }
        /// <summary>
        /// Moves the object with this UID; the chart's result is passed back.
        /// </summary>
        public bool SetObjectPosition(int nUID, double dPositionX, double dPositionY) {
            return m_NAVChart.SetObjectPosition(nUID, dPositionX, dPositionY);
        }
        /// <summary>
        /// Sets how many past positions the chart keeps for this object.
        /// </summary>
        public bool SetObjectPositionHistoryLength(int nUID, int nLength) {
            return m_NAVChart.SetObjectPositionHistoryLength(nUID, nLength);
        }
        /// <summary>
        /// The chart redraws only when this is called.
        /// </summary>
        public void Redraw() { m_NAVChart.Redraw(); }

        /// <summary>
        /// Each corner has its own visibility, label and value, and all of them are read and
        /// written on the chart directly.
        /// </summary>
        public bool InfoTextTopLeftVisible { get { return m_NAVChart.InfoTextTopLeftVisible; } set { m_NAVChart.InfoTextTopLeftVisible = value; } }
        public bool InfoTextTopRightVisible { get { return m_NAVChart.InfoTextTopRightVisible; } set { m_NAVChart.InfoTextTopRightVisible = value; } }
        public bool InfoTextBottomLeftVisible { get { return m_NAVChart.InfoTextBottomLeftVisible; } set { m_NAVChart.InfoTextBottomLeftVisible = value; } }
        public bool InfoTextBottomRightVisible { get { return m_NAVChart.InfoTextBottomRightVisible; } set { m_NAVChart.InfoTextBottomRightVisible = value; } }
        public string InfoTextTopLeftLabel { get { return m_NAVChart.InfoTextTopLeftLabel; } set { m_NAVChart.InfoTextTopLeftLabel = value; } }
        public string InfoTextTopRightLabel { get { return m_NAVChart.InfoTextTopRightLabel; } set { m_NAVChart.InfoTextTopRightLabel = value; } }
        public string InfoTextBottomLeftLabel { get { return m_NAVChart.InfoTextBottomLeftLabel; } set { m_NAVChart.InfoTextBottomLeftLabel = value; } }
        public string InfoTextBottomRightLabel { get { return m_NAVChart.InfoTextBottomRightLabel; } set { m_NAVChart.InfoTextBottomRightLabel = value; } }
        public string InfoTextTopLeftValue { get { return m_NAVChart.InfoTextTopLeftValue; } set { m_NAVChart.InfoTextTopLeftValue = value; } }
        public string InfoTextTopRightValue { get { return m_NAVChart.InfoTextTopRightValue; } set { m_NAVChart.InfoTextTopRightValue = value; } }
        public string InfoTextBottomLeftValue { get { return m_NAVChart.InfoTextBottomLeftValue; } set { m_NAVChart.InfoTextBottomLeftValue = value; } }
        public string InfoTextBottomRightValue { get { return m_NAVChart.InfoTextBottomRightValue; } set { m_NAVChart.InfoTextBottomRightValue = value; } }
    }
}

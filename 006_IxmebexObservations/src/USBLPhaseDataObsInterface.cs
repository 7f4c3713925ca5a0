/*
 * Declares storage for USBL phase samples. Set and Get calls address a phase value by quadrature
 * part, transceiver element and sample index. PhaseData exposes a three-dimensional int array, and
 * QBSum values are stored per sample. Element and sample counts sit alongside multi-fix Kx, Ky and
 * QBSum arrays, each with an existence flag. QuadType picks the real or imaginary part of a phase
 * value.
 */
using System.ComponentModel;

namespace Ixmebex.Observations
{
    public enum QuadType : byte
    {
        [Description("Real")]
        Real = 0,

        [Description("Imaginary")]
        Imaginary = 1
    }


    public interface IUSBLPhaseDataObs
	{
        bool CreatePhaseData();

        bool CreatePhaseData(int TcvrElements, int Samples);

        void SetPhaseData(QuadType quadtype, int TcvrElement, int Sample, int PhaseValue);

        int GetPhaseData(QuadType quadtype, int TcvrElement, int Sample);

        void SetQBSumData(int Sample, double QBSumValue);

        double GetQBSumData(int Sample);

        int PhaseDataElementsNum { get; set; }

        int PhaseDataSamplesNum { get; set; }

        int[,,] PhaseData { get; set; }

        double[] KxMultiFixData { get; set; }

        double[] KyMultiFixData { get; set; }

        double[] QBSumMultiFixData { get; set; }

        bool USBLPhaseDataValid { get; set; }

        bool USBLPhaseDataExists { get; }

        bool USBLQBSumMultiFixDataExists { get; }

        bool USBLKxMultiFixDataExists { get; }

        bool USBLKyMultiFixDataExists { get; }
    }
}

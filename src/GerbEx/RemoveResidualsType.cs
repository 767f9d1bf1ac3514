/*
 * Enumerates three modes named single pass, multi pass and dead-copper removal.
 */
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Drawing.Imaging;



using Velneto;

using GerberAndExcellon;

using ClipperLib;


namespace GerbEx
{
    public enum RemoveResidualsType
    {
        SinglePass,
        MultiPass,
        RemoveDeadCopper,
    }



}

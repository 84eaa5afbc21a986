/*
 * Numeric masked text stepper for double values; it adds no behavior.
 */
using Eto.Forms;
using Eto.Drawing;

namespace RDK.Controls
{
    class MyStepper : NumericMaskedTextStepper<double>
    {
        public MyStepper() : base ()
        {
        }
    }
}

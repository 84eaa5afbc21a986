/*
 * A view model for perturbing texture contents that holds the shared "amount" parameter as a
 * nullable double. DisplayData loads the amount from the content and raises "Amount" only when the
 * value changes. UpdateDataSource writes the amount to each selected content of the perturbing
 * texture type inside one undo step and then commits it.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;

using Rhino;
using Rhino.DocObjects;
using Rhino.Render;
using Rhino.Runtime;
using Rhino.UI;
using Rhino.UI.Controls;

using RDK.Controls;
using RDK.Utilities;

namespace RDK.RenderContent
{
    [Guid("39957a8a-0486-44ff-94f7-b13fbbc3971e")]
    class RdkPerturbingTextureViewModel : RdkSectionViewModel
    {
        /// <summary>
        /// A null value means the amount is unknown or could not be read.
        /// </summary>
        private double? m_amount;

        public double? Amount
        {
            get { return m_amount; }
            set
            {
                // When both values are set, they are compared through
                // RdkUtilities.Equals4DigitPrecision, so values it treats as equal raise no
                // notification. When either is null, plain equality is used, so a change from null
                // to 0.5 or from 0.5 to null always notifies.
                if (value != null && m_amount != null)
                {
                    if (!RdkUtilities.Equals4DigitPrecision(((double)value), ((double)m_amount)))
                    {
                        m_amount = value;
                        OnPropertyChanged("Amount");
                    }
                }
                else
                {
                    if (m_amount != value)
                    {
                        m_amount = value;
                        OnPropertyChanged("Amount");
                    }
                }

            }
        }

        public RdkPerturbingTextureViewModel()
        {
            // Used to pick out contents of this type when writing values back.
            m_type_id = ContentUuids.PerturbingTextureType;
        }

        /// <summary>
        /// Control events are off while the value is loaded. If reading fails, the exception is
        /// swallowed and Amount keeps its old value. The finally block turns the events back on in
        /// either case.
        /// </summary>
        public override void DisplayData()
        {
            UnRegisterControlEvents();

            try
            {
                double? amount = GetValue<double>("amount", false, "", true) as double?;
                Amount = amount;
            }
            catch
            {

            }
            finally
            {
                RegisterControlEvents();
            }
        }

        /// <summary>
        /// Contents whose type id does not match are skipped. All matching contents are changed
        /// inside one undo record, which is committed before the iterator is disposed.
        /// </summary>
        protected override void UpdateDataSource(string memberName)
        {
            RenderContentCollection collection = ContentSelectionForSetParamsWriter;
            ContentCollectionIterator iter = collection.Iterator();

            if (memberName.ToString().Equals("Amount"))
            {
                Rhino.Render.RenderContent content = iter.First();
                using (NewUndoHelper(Localization.LocalizeString("Perturbing texture amount changed", 2107)))
                {
                    while (content != null)
                    {
                        if (content.TypeId.Equals(m_type_id))
                        {
                            content.SetParameter("amount", (double)Amount);
                        }
                        content = iter.Next();
                    }

                    Commit(DataSource.ProviderIds.ContentSelectionForSetParams);
                }
                iter?.Dispose();
            }
        }
    }
}

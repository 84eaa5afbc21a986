/*
 * Works out the name shown for the current content selection and writes edits back to it. GeName
 * reads every content's name and returns the shared name, or null when the names differ or nothing
 * is selected. OnDataChanged reloads the name on null-id events and on content selection changes.
 * UpdateDataSource renames every selected content in one undo step and then commits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

using Rhino.Render;
using Rhino.UI;
using static Rhino.UI.Controls.DataSource;
using Rhino.Render.DataSources;

using RDK.Utilities;
using Rhino.Commands;
using Rhino.UI.Controls;


namespace RDK.RenderContent
{
    using RenderContent = Rhino.Render.RenderContent;
    [Guid("DA36191A-69D6-420E-B4CD-A893DAC534E1")]
    internal class RdkNameViewModel : RdkSectionViewModel
    {
        #region Private Variables
        string m_name;
        #endregion

        #region Public Properties



        /// <summary>
        /// This is the name of the selected content.
        /// </summary>
        public string Name
        {
            get
            {
                return m_name;
            }

            set
            { 
                // Compares strings by value. A null name equals only null.
                if (value != m_name)
                {
                    m_name = value;
                    OnPropertyChanged("Name");
                }
            }
        }
        #endregion


        public RdkNameViewModel()
            : base() { }     


        #region On Data Source Changed Function
        /// <summary>
        /// This is your opportunity to check what kind of data was changed and call
        /// DisplayData if appropriate.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        public override void OnDataChanged(object sender, EventInfoArgs args)
        {
            // A NullGuid data type triggers a full refresh.
            if (args.DataType == ProviderIds.NullGuid)
            {
                DisplayData();
            }
            else if (args.DataType == ProviderIds.ContentParam)
            {
                // The event info wraps the native pointer and is disposed by the using block. Only
                // a selection change triggers a refresh.
                using (ContentParamEventInfo info = new ContentParamEventInfo(args.EventInfoPtr))
                {
                    if (info.Type() == ContentParamEventInfo.Types.ContentSelectionChanged)
                        DisplayData();
                }
            }
        }
        
        #endregion


        #region Display Data
        /// <summary>
        /// Implementing function for display the content's name.
        /// </summary>
        public override void DisplayData()
        {
            UnRegisterControlEvents();

            try
            {
                // A null result, meaning mixed or no names, is stored as is and shown as
                // "(varies)" by the section.
                Name = (string)GeName();
                
            }
            catch
            {

            }
            finally
            {
                RegisterControlEvents();
            }
        }
        #endregion


        #region Private Function

        private object GeName()
        { 
            List<object> content_names = new List<object>();

            //Parse the rdk's Content collection
            RenderContentCollection contents = RenderContentCollectionReader;
            ContentCollectionIterator iter = contents.Iterator();
            RenderContent content = iter.First();
            // The finally block disposes the iterator even when reading a name throws.
            try
            {
                while (content != null)
                {
                    object value =content.Name;

                    // The name is stored through an object, so a null name becomes an empty string
                    // here.
                    content_names.Add(System.Convert.ToString(value));
                    content = iter.Next();

                }
            }
            finally
            {
                if (iter != null)
                {
                    iter.Dispose();
                }
            }

            if (content_names.Count > 0)
            {
                // The check is true when there are two or more distinct names. ["A","A","B"] gives
                // ["A","B"], Skip(1) leaves ["B"], so it returns null. ["A","A"] leaves nothing
                // after Skip, so it returns "A".
                if (content_names.Distinct().Skip(1).Any())
                {
                    return null;
                }
                else return content_names[0];
                 
            }
   
            // An empty selection also gives null.
            return null;
        }
        #endregion

        #region Overrding UpdateDataSource function
        protected override void UpdateDataSource(string memberName)
        {
            RenderContentCollection contents = ContentSelectionForSetParamsWriter;
            ContentCollectionIterator iter = contents.Iterator();
    
            if (memberName.ToString().CompareTo("Name") == 0)
            {
                // Every rename and the commit are grouped under one undo record.
                using (NewUndoHelper(Localization.LocalizeString("Content name changed",117)))
                {
                    RenderContent content = iter.First();
                    while (content != null)
                    {
                        // No type filter is applied here, so every selected content gets the name,
                        // including a null name.
                        content.Name = m_name;
                        content = iter.Next();
                    }

                    Commit(DataSource.ProviderIds.ContentSelectionForSetParams);
                }

                   
                if (iter != null)
                    iter.Dispose();
            }
        }

        #endregion
    }
}

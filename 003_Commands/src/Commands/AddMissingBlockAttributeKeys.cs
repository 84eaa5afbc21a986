/*
 * Provides a Rhino command, plus a named callback that other code can invoke, that make block
 * instances carry a user string for every attribute field their block definition declares. Both
 * entry points pass each object to AddMissingFields. It stores each missing key with the field's
 * default value, or a localized prompt text when there is none. It keeps running counts through
 * ref parameters shared across calls. The constructor registers the callback under the command
 * name. The hook reads a document serial number and an object list from named parameters.
 * RunCommand prompts for instances and prints the totals.
 */
using System;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Input;
using Rhino.Runtime;
using Rhino.UI;

namespace Commands.Commands
{
    /// <summary>
    /// Adds missing block attribute keys.
    /// </summary>
    public class AddMissingBlockAttributeKeys : Command
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public AddMissingBlockAttributeKeys()
        {
            // The static field doubles as a once-only guard, so constructing the command again
            // does not register the callback again, and it keeps the delegate referenced.
            if (_addMissingBlockAttributeKeysHook == null)
            {
                HostUtils.RegisterNamedCallback("AddMissingBlockAttributeKeys", _addMissingBlockAttributeKeysHook = AddMissingBlockAttributeKeysHook);
            }
        }

        static EventHandler<NamedParametersEventArgs> _addMissingBlockAttributeKeysHook;

        static void AddMissingBlockAttributeKeysHook(object sender, NamedParametersEventArgs args)
        {
            // The hook only acts when the serial number resolves to an open document; otherwise it
            // returns without touching anything.
            args.TryGetUnsignedInt("doc", out var serialNumber);
            var doc = RhinoDoc.FromRuntimeSerialNumber(serialNumber);
            if (doc == null)
                return;

            args.TryGetRhinoObjects("objects", out var objects);
            if (objects != null)
            {
                // The hook keeps its counters local and reports nothing; it passes them only
                // because AddMissingFields needs ref slots.
                var emptyFields = 0;
                var fieldsAdded = 0;

                foreach (var obj in objects)
                {
                    AddMissingFields(doc, obj, ref emptyFields, ref fieldsAdded);
                }
            }
        }

        /// <summary>
        /// Returns true only if at least one key was added to this instance, while fieldsAdded
        /// keeps accumulating across calls. For example, entering with fieldsAdded 2 and adding two
        /// keys leaves fields at 4, returns true and sets fieldsAdded to 4. A non-instance or null
        /// object, or a null document, returns false with both counters untouched.
        /// </summary>
        static bool AddMissingFields(RhinoDoc doc, RhinoObject obj, ref int emptyFields, ref int fieldsAdded)
        {
            if (obj is not InstanceObject instanceObject || doc == null)
            {
                return false;
            }

            var textFields = TextFields.GetInstanceAttributeFields(instanceObject.InstanceDefinition);
            // Works on a local copy so the return value can compare against the count on entry.
            var fields = fieldsAdded;
            var objid = instanceObject.Id;

            foreach (var tf in textFields)
            {
                // A blank key cannot name a user string, so it is only tallied for the report and
                // skipped.
                if (string.IsNullOrEmpty(tf.Key))
                {
                    emptyFields++;
                    continue;
                }

                // Reacquire the object here, since changing the attributes will
                // replace it in the document
                instanceObject = doc.Objects.Find(objid) as InstanceObject;
                // If the instance is no longer in the document, the remaining fields are
                // abandoned.
                if (instanceObject == null)
                    break;

                var value = instanceObject.Attributes.GetUserString(tf.Key);
                // Only a null value counts as missing; a key already present with an empty string
                // is left alone.
                if (value == null)
                {
                    var attr = instanceObject.Attributes.Duplicate();
                    // If the attributes cannot be duplicated, the null-conditional chain yields
                    // false and nothing is written.
                    var succeeded = attr?.SetUserString(tf.Key, string.IsNullOrEmpty(tf.DefaultValue) ?
                                                                    string.Format(Rhino.UI.Localization.LocalizeString("#### Value for \"{0}\"?", 105), tf.Key) :
                                                                    tf.DefaultValue) ?? false;
                    if (succeeded)
                        succeeded = doc.Objects.ModifyAttributes(instanceObject, attr, false);
                    // Cleared because the modified object replaces this one; the next field looks
                    // it up again by id.
                    instanceObject = null; // invalidate
                    if (succeeded)
                    {
                        fields++;
                    }
                }
            }

            var rc = fields > fieldsAdded;
            fieldsAdded = fields;
            return rc;
        }

        /// <summary>The command name as it appears on the Rhino command line.</summary>
        public override string EnglishName => LOC.COMMANDNAME("AddMissingBlockAttributeKeys");

        /// <summary>
        /// RunCommand override
        /// </summary>
        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // Passing false means an empty selection is not accepted, and only instance references
            // can be picked.
            var rc = RhinoGet.GetMultipleObjects(Rhino.UI.Localization.LocalizeString("Select block instances to fix", this, 219), false, ObjectType.InstanceReference, out var items);
            if (rc != Result.Success)
                return rc;

            var fieldsAdded = 0;
            var emptyFields = 0;

            foreach (var it in items)
            {
                // A null reference or object reaches AddMissingFields as null and is rejected by
                // its type check.
                AddMissingFields(doc, it?.Object(), ref emptyFields, ref fieldsAdded);
            }

            if (fieldsAdded > 0)
            {
                if (fieldsAdded > 1)
                    RhinoApp.WriteLine(Rhino.UI.Localization.LocalizeString("{0} Field keys added", this, 246), fieldsAdded);
                else
                    RhinoApp.WriteLine(Rhino.UI.Localization.LocalizeString("One field key added", this, 363));
                // Redraws only when at least one instance's attributes changed.
                doc.Views.Redraw();
            }
            else
            {
                RhinoApp.WriteLine(Rhino.UI.Localization.LocalizeString("No missing field keys found", this, 425));
            }

            // Blank key names are reported whether or not any keys were added.
            if (emptyFields > 1)
                RhinoApp.WriteLine(Rhino.UI.Localization.LocalizeString("{0} Blank key names found.", this, 441), emptyFields);
            else if (emptyFields == 1)
                RhinoApp.WriteLine(Rhino.UI.Localization.LocalizeString("One blank key name found", this, 442));

            // Success only when at least one key was added, so a run with nothing to fix reports
            // Nothing.
            return fieldsAdded < 1 ? Result.Nothing : Result.Success;
        }

    }
}

/*
 * Lets designer code run a UITypeEditor outside a property grid. The object acts both as the
 * editor's ITypeDescriptorContext and as its IWindowsFormsEditorService. It reports changes to the
 * designer's component for the target property through the component change service. Service
 * requests are answered with itself or forwarded to the component's site, and dialogs go through
 * IUIService when the site provides one. Drop-down requests are accepted but do nothing. The
 * static EditValue runs one edit and writes the result back, while the three-argument constructor
 * adds a designer verb that opens the collection editor.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace ILOG.Views.Internal
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal class EditorServiceContext : IWindowsFormsEditorService, ITypeDescriptorContext
    {
        private IComponentChangeService _componentChangeSvc;
        private ComponentDesigner _designer;
        private PropertyDescriptor _targetProperty;

        public EditorServiceContext(ComponentDesigner designer)
        {
            _designer = designer;
        }

        /// <summary>
        /// If the default property is not a collection, _targetProperty stays null, and change
        /// notifications then name no member.
        /// </summary>
        public EditorServiceContext(ComponentDesigner designer, PropertyDescriptor prop)
        {
            _designer = designer;
            _targetProperty = prop;
            if (prop == null)
            {
                // Some property editors call EditValue with null property descriptor.
                // In this case, we try to get the descriptor associated to the default property,
                // provided that it is a collection.
                prop = TypeDescriptor.GetDefaultProperty(designer.Component);
                if (prop != null && typeof (ICollection).IsAssignableFrom(prop.PropertyType))
                {
                    _targetProperty = prop;
                }
            }
        }

        /// <summary>
        /// Each construction adds a new verb to the designer. The verb edits the resolved target
        /// property through OnEditItems.
        /// </summary>
        public EditorServiceContext(ComponentDesigner designer, PropertyDescriptor prop, string newVerbText)
            : this(designer, prop)
        {
            _designer.Verbs.Add(new DesignerVerb(newVerbText, OnEditItems));
        }

        /// <summary>
        /// propName must name a property of objectToChange that has a UITypeEditor. The result is
        /// written back only when it is a different reference, since collections edited in place
        /// come back as the same object. A CheckoutException from SetValue is swallowed, and the
        /// editor's value is still returned.
        /// </summary>
        public static object EditValue(ComponentDesigner designer, object objectToChange, string propName)
        {
            PropertyDescriptor prop = TypeDescriptor.GetProperties(objectToChange)[propName];
            EditorServiceContext context = new EditorServiceContext(designer, prop);

            UITypeEditor editor = prop.GetEditor(typeof (UITypeEditor)) as UITypeEditor;
            object originalValue = prop.GetValue(objectToChange);
            object value = editor.EditValue(context, context, originalValue);
            if (value != originalValue)
            {
                try
                {
                    prop.SetValue(objectToChange, value);
                }
                catch (CheckoutException)
                {
                }
            }
            return value;
        }

        /// <summary>
        /// Opens the collection editor on the component's current value. A null value or a type
        /// without a CollectionEditor does nothing, and the editor's return value is ignored
        /// because it edits the collection in place.
        /// </summary>
        private void OnEditItems(object sender, EventArgs e)
        {
            object value = _targetProperty.GetValue(_designer.Component);
            if (value != null)
            {
                CollectionEditor editor = TypeDescriptor.GetEditor(value, typeof (UITypeEditor)) as CollectionEditor;
                if (editor != null)
                {
                    editor.EditValue(this, this, value);
                }
            }
        }

        #region ITypeDescriptorContext Members

        void ITypeDescriptorContext.OnComponentChanged()
        {
            ChangeService.OnComponentChanged(_designer.Component, _targetProperty, null, null);
        }

        /// <summary>
        /// Returns false only for a canceled checkout, which tells the editor to abandon the
        /// change. Other checkout failures propagate.
        /// </summary>
        bool ITypeDescriptorContext.OnComponentChanging()
        {
            try
            {
                ChangeService.OnComponentChanging(_designer.Component, _targetProperty);
            }
            catch (CheckoutException ex)
            {
                if (ex == CheckoutException.Canceled)
                {
                    return false;
                }
                throw;
            }
            return true;
        }

        #endregion

        #region IServiceProvider Members

        /// <summary>
        /// The context answers for itself as ITypeDescriptorContext and IWindowsFormsEditorService.
        /// Every other service comes from the component's site, or is null when the component is
        /// not sited.
        /// </summary>
        object IServiceProvider.GetService(Type serviceType)
        {
            if (serviceType == typeof (ITypeDescriptorContext) ||
                serviceType == typeof (IWindowsFormsEditorService)
                )
            {
                return this;
            }
            if (_designer.Component.Site != null)
            {
                return _designer.Component.Site.GetService(serviceType);
            }
            return null;
        }

        #endregion

        #region IWindowsFormsEditorService Members

        void IWindowsFormsEditorService.CloseDropDown()
        {
        }

        void IWindowsFormsEditorService.DropDownControl(Control control)
        {
        }

        /// <summary>
        /// IUIService is preferred so the dialog gets the designer's owner window. Otherwise the
        /// component is the owner when it implements IWin32Window, and there is no owner when it
        /// does not.
        /// </summary>
        DialogResult IWindowsFormsEditorService.ShowDialog(Form dialog)
        {
            IUIService uiService = (IUIService) ((IServiceProvider) this).GetService(typeof (IUIService));
            if (uiService != null)
            {
                return uiService.ShowDialog(dialog);
            }
            return dialog.ShowDialog(_designer.Component as IWin32Window);
        }

        #endregion

        #region ChangeService

        /// <summary>
        /// Looked up on first use and then cached for the life of this context.
        /// </summary>
        private IComponentChangeService ChangeService
        {
            get
            {
                if (_componentChangeSvc == null)
                {
                    _componentChangeSvc =
                        (IComponentChangeService) ((IServiceProvider) this).GetService(typeof (IComponentChangeService));
                }
                return _componentChangeSvc;
            }
        }

        #endregion

        #region ITypeDescriptorContext Members

        IContainer ITypeDescriptorContext.Container
        {
            get
            {
                if (_designer.Component.Site != null)
                {
                    return _designer.Component.Site.Container;
                }
                return null;
            }
        }

        object ITypeDescriptorContext.Instance
        {
            get { return _designer.Component; }
        }

        PropertyDescriptor ITypeDescriptorContext.PropertyDescriptor
        {
            get { return _targetProperty; }
        }

        #endregion
    }
}

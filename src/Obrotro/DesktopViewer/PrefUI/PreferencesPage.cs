/*
 * Base user control for a preferences page. Subclasses override the empty load, save, cancel and
 * custom-scale hooks, and raise SettingsChanged through OnSettingsChanged. They can also ask
 * whether a machine-wide registry policy allows the security policy to be edited. That check reads
 * the default value of a key under HKLM, trying the plain path first and the Wow6432Node path
 * second. A missing key, a missing value or any read failure counts as editable. The page lays
 * itself out with DPI auto-scaling from a 96 DPI baseline and a 9 point Segoe UI font.
 */
using Obrotro.Diagnostics.Tracing;
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Obrotro.DesktopViewer.PrefUI
{
    internal class PreferencesPage : UserControl
    {
        public event EventHandler SettingsChanged;
        /// <summary>
        /// Both scale values start at 1 and nothing in this class changes them, so overriding pages
        /// manage them around PerformCustomScale.
        /// </summary>
        public float InitialCustomScale = 1;
        public float CustomScale = 1;

        public PreferencesPage()
        {
            using var trace = TraceModule<MyTraceModuleInstaller>.TraceEntryExit();

            InitializeComponent();
        }

        /// <summary>
        /// Empty virtual hook, like SaveSettings and CancelSettings, so a page that overrides none
        /// of them does nothing on load, save or cancel.
        /// </summary>
        internal virtual void LoadSettings()
        {
        }

        internal virtual void SaveSettings()
        {
        }

        internal virtual void CancelSettings()
        {
        }

        public void OnSettingsChanged(EventArgs e)
        {
            using var trace = TraceModule<MyTraceModuleInstaller>.TraceEntryExit();

            // The null-conditional call makes raising the event a no-op when no handler is
            // attached.
            SettingsChanged?.Invoke(this, e);
        }

        protected bool InstantiatedSecurityPolicyEditable()
        {
            using var trace = TraceModule<MyTraceModuleInstaller>.TraceEntryExit();
            //read Instantiated Security Policy Editable value
            bool instantiatedSecurityPolicyEditable = true;
            RegistryKey securityPolicyEditableRegistryKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Obrotro\ICA Client\Client Selective Trust\oidPredefinedSecurityPolicySettings\InstantiatedSecurityPolicyEditable");
            if (securityPolicyEditableRegistryKey == null)
            {
                //if not found lets read the value from the Wow6432Node registry view
                securityPolicyEditableRegistryKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Wow6432Node\Obrotro\ICA Client\Client Selective Trust\oidPredefinedSecurityPolicySettings\InstantiatedSecurityPolicyEditable");
            }
            if (securityPolicyEditableRegistryKey == null)
            {
                TraceModule<MyTraceModuleInstaller>.TraceInformation("PreferencesPage::instantiatedSecurityPolicyEditable : InstantiatedSecurityPolicyEditable not defined");
                //assigned default value to non Instantiated security Editable
            }
            else
            {
                try
                {
                    //read existing registry key to assign value to Instantiated security Editable
                    instantiatedSecurityPolicyEditable = !(securityPolicyEditableRegistryKey.GetValue(null).ToString().ToLowerInvariant().Equals("false"));
                }
                catch (Exception)
                {
                    TraceModule<MyTraceModuleInstaller>.TraceInformation("PreferencesPage::instantiatedSecurityPolicyEditable : default value for InstantiatedSecurityPolicyEditable not defined");
                }
            }
            // This one close covers whichever path was found; a null key means neither path
            // existed.
            securityPolicyEditableRegistryKey?.Close();
            return instantiatedSecurityPolicyEditable;
        }

        internal virtual void PerformCustomScale()
        {
        }

        #region Component Designer generated code

        private IContainer components;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            SuspendLayout();
            //
            // PreferencesPage
            //
            AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            Margin = new Padding(0);
            Name = "PreferencesPage";
            ResumeLayout(false);
        }
        #endregion
    }
}

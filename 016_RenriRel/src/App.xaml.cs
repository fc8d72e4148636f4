using System;
using System.Data;
using System.Linq;
using System.Windows;
using System.Runtime.InteropServices;
using DraveZo;
using SMARTDocumentViewerControl;
using System.Text;
using Microsoft.Win32;

namespace RenriRel
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        public static String startupFilename = null;
        public static bool isCaptureTemporaryFile = false;

        const string DOCVIEWER_TEMPFILE_NAME = "SMARTInk1CaptureTemporaryFile";
        const string DOCVIEWER_EXECUTABLE_NAME = "RenriRel.exe";

        const string CUST_EXP_KEY = @"Software\SMART Technologies\Customer Experience";
        const int iSessionTime = 8 * 60;

        /// <summary>
        /// Start SIDV with some arguments
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // The restart command line puts all arguments inside one pair of quotes. For example,
            // args {C:\a.pdf, /x} become "C:\a.pdf /x". With no arguments, null is passed.
            String arguments = "\"";
            if (e.Args.Length > 0)
            {
                App.startupFilename = e.Args[0];
                // This is a substring match on the whole path. The flag later makes the window
                // untitled and deletes the file after a save or close.
                if (App.startupFilename.Contains(DOCVIEWER_TEMPFILE_NAME)) { isCaptureTemporaryFile = true; }

                foreach (String argument in e.Args)
                {
                    arguments += argument + " ";
                }
                arguments = arguments.TrimEnd();
                arguments += "\"";
            }
            NativeInterop.GetInstance().RegisterApplicationRestart(e.Args.Length > 0 ? arguments : null, NativeInteropDefinitions.RestartFlags.RECOVERY_DEFAULT);
            XAMLHelpers.SetSkinType();

            //set UT
            StartUsageTracking();
            
            UTAPI.Event documentOpenEvent = new UTAPI.Event(UTEnum.Events.EDOCLIB_Document_Open, UTEnum.Methods.RI_DOCVIEWEROPEN_AUTO);
            documentOpenEvent.push(UTEnum.Params.HIJACKED_NAME,DOCVIEWER_EXECUTABLE_NAME);

            //is pdf hijacked or not
            string pdfAssociatedApplication = GetAssociationForFileExtention(AssocStr.Executable, ".pdf");
            // An extension with no association yields an empty string, which reports "false".
            documentOpenEvent.push(UTEnum.Params.SMART_OVERRIDE, pdfAssociatedApplication.Contains(DOCVIEWER_EXECUTABLE_NAME) ? "true" : "false");

            documentOpenEvent.log();
        }

        private void Application_Exit(object sender, ExitEventArgs e)
        {
            FinalizeUsageTracking();
        }

        private void StartUsageTracking()
        {
            UTAPI.UsageTrackingConfig utConfig = UTAPI.UsageTrackingConfig.getUTConfig(UTEnum.SMARTProducts.INK_DOCVIEWER.ToString());
            UTAPI.SessionStart sessStart = new UTAPI.SessionStart(UTEnum.SMARTProducts.INK_DOCVIEWER, utConfig.productVersion, UTEnum.TrackedSoftwareTypes.SOFT_TYPE_SMART_EXCLUSIVE);
            UTAPI.UsageTrackingService.initializeUsageTracking(utConfig, sessStart);

            int iTrackingLevel = 0;
            bool? isOptedIn = null;

            try
            {
                Microsoft.Win32.RegistryKey reg = null;

                try
                {
                    // The 32-bit view is used on both hives, so a 64-bit process reads the same
                    // location as a 32-bit one. LocalMachine is tried first, and CurrentUser is
                    // used when that key is missing or opening it throws.
                    using (RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
                        reg = baseKey.OpenSubKey(CUST_EXP_KEY);
                }
                catch { }

                if (reg == null)
                {
                    using (RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry32))
                        reg = baseKey.OpenSubKey(CUST_EXP_KEY);
                }
                
                if (reg != null)
                using (reg)
                {
                    // The cast throws when Participate is not an integer. The outer catch then
                    // leaves isOptedIn null. Only the value 1 opts in, and any other integer opts
                    // out.
                    iTrackingLevel = (int)reg.GetValue("Participate", 0);
                    isOptedIn = iTrackingLevel == 1;
                }
            }
            catch (Exception)
            {

            }
            
             // When no key was read, neither turnOn nor turnOff is called, so tracking keeps the
             // state initializeUsageTracking left it in.
             if (isOptedIn != null)
             {
                 if (isOptedIn == true)
                     UTAPI.UsageTrackingService.turnOn();
                 else
                     UTAPI.UsageTrackingService.turnOff();
             }
        }

        private void FinalizeUsageTracking()
        {
            new UTAPI.SessionEnd().log();
            UTAPI.UsageTrackingService.shutdown();
        }

        [Flags]
        public enum AssocF
        {
            Init_NoRemapCLSID = 0x1,
            Init_ByExeName = 0x2,
            /// <summary>
            /// This is an alias of Init_ByExeName and shares the value 0x2.
            /// </summary>
            Open_ByExeName = 0x2,
            Init_DefaultToStar = 0x4,
            Init_DefaultToFolder = 0x8,
            NoUserSettings = 0x10,
            NoTruncate = 0x20,
            Verify = 0x40,
        }

        public enum AssocStr
        {
            Command = 1,
            Executable,
            FriendlyDocName,
            FriendlyAppName,
        }

        [DllImport("Shlwapi.dll", CharSet = CharSet.Auto, SetLastError = true)]
        static extern uint AssocQueryString(AssocF flags, AssocStr str, string pszAssoc, string pszExtra, [Out] StringBuilder pszOut, [In][Out] ref uint pcchOut);

        string GetAssociationForFileExtention(AssocStr assocStr, string docFileExtention)
        {
            uint pcchOut = 0;
            // The first call passes no buffer and only fills pcchOut with the required length. The
            // second call fills a buffer of that size.
            AssocQueryString(AssocF.Verify, assocStr, docFileExtention, null, null, ref pcchOut);

            if (pcchOut == 0)
            {
                return String.Empty;
            }

            var pszOut = new StringBuilder((int)pcchOut);
            AssocQueryString(AssocF.Verify, assocStr, docFileExtention, null, pszOut, ref pcchOut);

            return pszOut.ToString();
        }
    }

}

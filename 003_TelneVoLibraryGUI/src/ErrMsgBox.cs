/*
 * Shows error dialogs by reducing a message, a title and a detail report to three strings and
 * passing them to a large, resizable error MsgBox. The exception overloads build those strings: a
 * short title, a description and a detail report. The report lists the exception's type, source,
 * target site and stack trace. Loader and FIFOed exceptions add one block per contained exception,
 * and one level of inner exception follows. Every path ends in the string overload, which adds a
 * hint to see the details and opens the box.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Reflection;
using System.Windows.Forms;

using TelneVo.Resources;

namespace TelneVo.Library.GUI
{
    public static class ErrMsgBox
    {
        #region -- EXTENSIONS --
        /// <summary>
        /// All detail text in this class goes through this helper, so each call adds one line to
        /// the report.
        /// </summary>
        private static void appendErrDetails(this StringBuilder errDetailBuilder, string format, params object[] args) => errDetailBuilder.AppendLineFormat(format, args);
        /// <summary>
        /// Writes a blank separator line between sections of the report.
        /// </summary>
        private static void appendErrDetails(this StringBuilder errDetailBuilder) => errDetailBuilder.appendErrDetails("");
        /// <summary>
        /// Pads the label to 20 characters, left-aligned, so the values line up in one column.
        /// Without args the text is taken as it is, so braces in a message stay.
        /// </summary>
        private static void appendErrDetailsItem(this StringBuilder errDetailBuilder, string item, string format, params object[] args) => errDetailBuilder.appendErrDetails("{0,-20}{1}", item, MyString.Format(format, args));
        /// <summary>
        /// Message is not written here, so callers write their own Message line first when the
        /// message belongs in the details. No caller in this class turns off the stack trace.
        /// </summary>
        private static void appendErrItems(this StringBuilder errDetailBuilder, Exception exception, bool showStackTrace = true)
        {
            // ToString gives the namespace-qualified name, e.g. "System.IO.FileNotFoundException".
            // The fallback title uses only the short Name.
            errDetailBuilder.appendErrDetailsItem("Exception", exception.GetType().ToString());
            errDetailBuilder.appendErrDetailsItem("Source", exception.Source ?? "N/A");
            errDetailBuilder.appendErrDetailsItem("Target Site", exception.TargetSite == null ? "N/A" : exception.TargetSite.ToString());
            if (showStackTrace)
            {
                errDetailBuilder.appendErrDetails();
                errDetailBuilder.appendErrStackTrace(exception);
            }
        }
        /// <summary>
        /// Writes a "Stack Trace" heading, an underline, the trace itself, and then a blank line,
        /// so the next block starts apart.
        /// </summary>
        private static void appendErrStackTrace(this StringBuilder errDetailBuilder, Exception exception)
        {
            errDetailBuilder.appendErrDetails("Stack Trace");
            errDetailBuilder.appendErrDetails("-----------");
            errDetailBuilder.appendErrDetails(exception.StackTrace ?? "N/A");
            errDetailBuilder.appendErrDetails();
        }
        /// <summary>
        /// Writes one numbered block per loader exception, counting from 0. Each block holds the
        /// message and the item lines with a stack trace.
        /// </summary>
        private static void appendLoadExceptionDetail(this StringBuilder errDetailBuilder, ReflectionTypeLoadException exception)
        {
            for (int i = 0; i < exception.LoaderExceptions.Length; i++)
            {
                errDetailBuilder.appendErrDetails("LOAD EXCEPTION [{0}]", i);
                errDetailBuilder.appendErrDetailsItem("Message", exception.LoaderExceptions[i].Message ?? "N/A");
                errDetailBuilder.appendErrItems(exception.LoaderExceptions[i]);
                // The as-cast gives null for any other exception type, so only
                // FileNotFoundException entries can add a fusion log.
                var fnfException = exception.LoaderExceptions[i] as System.IO.FileNotFoundException;
                if (fnfException != null && fnfException.FusionLog.IsMeaningful())
                {
                    errDetailBuilder.appendErrDetailsItem("Fusion Log", fnfException.FusionLog);
                }
            }
        }
        /// <summary>
        /// Uses the same block layout as the loader detail for each exception in the sequence, but
        /// never adds a fusion log.
        /// </summary>
        private static void appendFIFOedExceptionDetail(this StringBuilder errDetailBuilder, Exceptions.FIFOedException exception)
        {
            for (int i = 0; i < exception.Exceptions.Length; i++)
            {
                errDetailBuilder.appendErrDetails("EXCEPTION [{0}]", i);
                errDetailBuilder.appendErrDetailsItem("Message", exception.Exceptions[i].Message ?? "N/A");
                errDetailBuilder.appendErrItems(exception.Exceptions[i]);
            }
        }
        #endregion
        
        /// <summary>
        /// The hint is added only when there are details to see and the details button is shown.
        /// With an empty errorDetails string, the description is passed on unchanged.
        /// </summary>
        public static void Show(Form form, string message, string caption, string description, string errorDetails, TelneVoFontType descriptionFontType = TelneVoFontType.MessageBoxDesc)
        {
            var descBuilder = new StringBuilder(description);
            if (errorDetails.IsMeaningful() && !MsgBox.HideDetailsButton)
            {
                // Separates the hint from the description text before it.
                descBuilder.AppendLineIfNotEmpty(2);
                descBuilder.Append("For more information, see details.");
            }

            var msgBox = new MsgBox(MsgBox.FormFormat.Error, descriptionFontType)
            {
                FixedWidth = false,
                WidthType = MsgBox.FormWidthType.Large,
                Sizable = true,
                Caption = caption,
                Message = message,
                Description = descBuilder.ToString(),
                ErrorDetails = errorDetails
            };
            msgBox.Show(form);
        }
        /// <summary>
        /// Picks the title by checking in order: type load failure, FIFOed sequence, mapped title,
        /// then the exception's short type name. The description is the exception message, except
        /// for a FIFOed sequence, which gets a fixed sentence.
        /// </summary>
        public static void Show(Form form, Exception exception, string caption, TelneVoFontType descriptionFontType = TelneVoFontType.MessageBoxDesc)
        {
            var msgBuilder = new StringBuilder();
            var descBuilder = new StringBuilder();
            var dtlBuilder = new StringBuilder();

            // Top-level items come first, then any per-type expansion, then the inner exception,
            // and this order sets the layout of the report.
            dtlBuilder.appendErrItems(exception);
            if(exception is ReflectionTypeLoadException)
            {
                msgBuilder.Append("Module Class Not Loaded");
                descBuilder.Append(exception.Message);

                dtlBuilder.appendLoadExceptionDetail((ReflectionTypeLoadException)exception);
            }
            else if(exception is Exceptions.FIFOedException)
            {
                msgBuilder.Append("Undefined Multiple Errors");
                descBuilder.Append("A sequence of exceptions has been caught.");

                dtlBuilder.appendFIFOedExceptionDetail((Exceptions.FIFOedException)exception);
            }
            else if(ExceptionTitles.Contains(exception))
            {
                msgBuilder.Append(ExceptionTitles.Title(exception));
                descBuilder.Append(exception.Message);
            }
            else
            {
                msgBuilder.Append(exception.GetType().Name);
                descBuilder.Append(exception.Message);
            }

            // Only one level is walked, so an inner exception's own InnerException is not
            // reported.
            if(exception.InnerException != null)
            {
                dtlBuilder.appendErrDetails("INNER EXCEPTION");
                dtlBuilder.appendErrDetailsItem("Message", exception.InnerException.Message ?? "N/A");
                dtlBuilder.appendErrItems(exception.InnerException);
            }

            Show(form, msgBuilder.ToString(), caption, descBuilder.ToString(), dtlBuilder.ToString(), descriptionFontType);
        }
        /// <summary>
        /// Works like the overload above, but the caller's description takes the place of the
        /// exception message. The exception's own Message is not added to any text here.
        /// </summary>
        public static void Show(Form form, Exception exception, string caption, string description, TelneVoFontType descriptionFontType = TelneVoFontType.MessageBoxDesc)
        {
            var msgBuilder = new StringBuilder();
            var descBuilder = new StringBuilder(description);
            var dtlBuilder = new StringBuilder();

            dtlBuilder.appendErrItems(exception);
            if (exception is ReflectionTypeLoadException)
            {
                msgBuilder.Append("Module Class Not Loaded");

                dtlBuilder.appendLoadExceptionDetail((ReflectionTypeLoadException)exception);
            }
            else if (exception is Exceptions.FIFOedException)
            {
                msgBuilder.Append("Undefined Multiple Errors");

                dtlBuilder.appendFIFOedExceptionDetail((Exceptions.FIFOedException)exception);
            }
            else if (ExceptionTitles.Contains(exception))
            {
                msgBuilder.Append(ExceptionTitles.Title(exception));
            }
            else
            {
                msgBuilder.Append(exception.GetType().Name);
            }

            if (exception.InnerException != null)
            {
                dtlBuilder.appendErrDetails("INNER EXCEPTION");
                dtlBuilder.appendErrDetailsItem("Message", exception.InnerException.Message ?? "N/A");
                dtlBuilder.appendErrItems(exception.InnerException);
            }

            Show(form, msgBuilder.ToString(), caption, descBuilder.ToString(), dtlBuilder.ToString(), descriptionFontType);
        }

        /// <summary>
        /// Maps exception types to readable titles. A type matches either as an exact key or as a
        /// subclass of a key.
        /// </summary>
        public static class ExceptionTitles
        {
            /// <summary>
            /// Filled once in the static constructor and only read after that.
            /// </summary>
            private static Dictionary<Type, string> s_ExceptionTitles;

            static ExceptionTitles()
            {
                s_ExceptionTitles = new Dictionary<Type, string>();
                s_ExceptionTitles.Add(typeof(FormatException), "Data Format Invalid");
                s_ExceptionTitles.Add(typeof(System.IO.IOException), "I/O Error");
                s_ExceptionTitles.Add(typeof(OperationCanceledException), "Operation Abort");
                s_ExceptionTitles.Add(typeof(ArgumentOutOfRangeException), "Argument Out Of Range");
                s_ExceptionTitles.Add(typeof(ArgumentException), "Argument Invalid");
                s_ExceptionTitles.Add(typeof(IndexOutOfRangeException), "Index Out Of Range");
                s_ExceptionTitles.Add(typeof(AccessViolationException), "Protected Memory Access Violation");
            }

            /// <summary>
            /// Returns true for an exact key or any subclass of a key. For example,
            /// FileNotFoundException derives from IOException, so it matches and gets "I/O Error".
            /// </summary>
            public static bool Contains(Exception ex)
            {
                var exType = ex.GetType();
                return s_ExceptionTitles.ContainsKey(exType)
                    || s_ExceptionTitles.Keys.Any((_key) => exType.IsSubclassOf(_key));
            }
            /// <summary>
            /// An exact key wins. Otherwise the title of the first subclass match found while
            /// enumerating is returned, so ArgumentNullException gets "Argument Invalid". With no
            /// match, Value of the default pair is null, which is why callers check Contains first.
            /// </summary>
            public static string Title(Exception ex)
            {
                var exType = ex.GetType();
                return !s_ExceptionTitles.ContainsKey(exType)
                    ? s_ExceptionTitles.FirstOrDefault((_kvPair) => exType.IsSubclassOf(_kvPair.Key)).Value
                    : s_ExceptionTitles[exType];
            }
        }
        /// <summary>
        /// Shows the exception held in Exceptions.CMODNotConnException through the exception
        /// overload, so its title, description and details follow the same rules.
        /// </summary>
        public class NotConnException
        {
            public static void Show(Form form, string caption) => ErrMsgBox.Show(form, Exceptions.CMODNotConnException, caption, TelneVoFontType.MessageBoxDesc);
        }
    }
}

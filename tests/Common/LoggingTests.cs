/*
 * Checks the exception pipeline: handled exceptions written to an event log, SOAP and web
 * exceptions sorted by kind, log entries serialized to XML and back, the exception helpers, and
 * the retry path of web-service clients. The static constructor points Mono's event log at a local
 * folder. Each logging test then installs a client config with its own product name, and the test
 * filters the log by that same name as the source. The retry tests share RetryManager.Instance and
 * set SilentRetry and MaxRetryCount before they run.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Web.Services.Protocols;
using System.Xml;
using SyteVia.Common;
using SyteVia.Common.Client;
using SyteVia.Common.Communication;
using SyteVia.Common.Logging;
using SyteVia.DriverDetective.ExceptionLogging;
using Xunit;

namespace SyteVia.Tests.Common
{
    /// <summary>
    /// Client config bound to a fixed "test.config" file name, built from the distributor and
    /// product names.
    /// </summary>
    public class TestStaticConfig : ClientStaticConfig
    {
        public TestStaticConfig(string distributorName, string productName)
            : base(distributorName, productName, "test.config")
        {
        }
    }

    /// <summary>
    /// A web-service client as callers write one: a call that fails is handed to OnRetry.
    /// </summary>
    public class FlakyClient : CommBase
    {
        /// <summary>
        /// Calls counts every attempt; the first Failures attempts throw a connect-failure
        /// WebException and later ones return 42.
        /// </summary>
        public int Calls;
        public int Failures = 1;

        public int GetAnswer()
        {
            try
            {
                if (++this.Calls <= this.Failures) throw new WebException("no route", WebExceptionStatus.ConnectFailure);
                return 42;
            }
            catch (Exception ex)
            {
                // A failure hands this method to OnRetrySimple. If that declines, the original
                // exception is rethrown; otherwise the retried call's result is read from
                // RetryFunctionReturnValue. Each retry re-enters GetAnswer, so Calls grows by one
                // per attempt.
                if (!this.OnRetrySimple(new Func<int>(this.GetAnswer), false, new ArrayList(), ex)) throw;
                return (int)this.RetryFunctionReturnValue;
            }
        }
    }

    public class LoggingTests
    {
        private static EventLogEntry[] LoggedBy(string source)
        {
            // Reads the whole Application log and keeps only entries from one source, so entries
            // from other tests do not count.
            return new EventLog("Application").Entries.Cast<EventLogEntry>().Where(e => e.Source == source).ToArray();
        }

        static LoggingTests()
        {
            // Runs before any test in the class, so every EventLog access goes to a local store in
            // a fresh temp folder.
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + Gui.NewFolder());
        }

        private static string UseEventLog(string productName)
        {
            new TestStaticConfig("Acme", productName).SetAsSingletonInstance();
            return productName;
        }

        [Fact]
        public void HandledExceptionLandsOnceInTheEventLog()
        {
            string source = UseEventLog("Logging Test");
            Exception ex = new InvalidOperationException("disk full");
            ex.Data["Order"] = "17";

            // The same exception is handled wrapped in TargetInvocationException, then directly,
            // and a null follows. Exactly one entry is expected, so the wrapper is removed, the
            // repeat is not logged again and null writes nothing. Handling also adds OSVersion to
            // the exception's Data.
            ExceptionUtility.HandleException(new TargetInvocationException(ex), "Client");
            ExceptionProvider.HandleException(ex, "Client");
            ExceptionProvider.HandleException(null, "Client");

            EventLogEntry entry = Assert.Single(LoggedBy(source));
            Assert.Equal((int)ExceptionTypes.LocalError, entry.InstanceId);
            Assert.Contains("disk full", entry.Message);
            Assert.Contains(typeof(InvalidOperationException).FullName, entry.Message);
            Assert.True(ex.Data.Contains("OSVersion"));
        }

        [Fact]
        public void SoapAndWebExceptionsAreWrappedByKind()
        {
            string source = UseEventLog("Wrapping Test");

            // The call under the "Missing" handler name writes nothing, so two entries remain: the
            // SOAP fault as WebServiceError and the status-less WebException as LocalError.
            ExceptionProvider.HandleException(new SoapException("fault", new XmlQualifiedName("Server")), "Other");
            ExceptionProvider.HandleException(new WebException("timeout"), "Other");
            ExceptionProvider.HandleException(new WebException("unlisted"), "Missing");

            EventLogEntry[] entries = LoggedBy(source);
            Assert.Equal(2, entries.Length);
            Assert.Contains(entries, e => e.InstanceId == (int)ExceptionTypes.WebServiceError && e.Message.Contains("fault"));
            Assert.Contains(entries, e => e.InstanceId == (int)ExceptionTypes.LocalError && e.Message.Contains("timeout"));
        }

        [Fact]
        public void LogEntryCarriesExceptionDataAndReadsBackFromXml()
        {
            Exception ex = new ArgumentException("bad", new FormatException("inner"));
            ex.Data["Order"] = "17";
            ExtendedPropertyCollection properties = new ExtendedPropertyCollection();
            properties.Add("User", "ann");

            // An entry built from an exception has Error level and copies the exception's Data
            // beside the passed properties; the XML round trip keeps the message, the one inner
            // exception, event id 5 and both properties.
            TalroroLogEntry entry = new TalroroLogEntry(ex, 5, properties);
            Assert.Equal(LogEntryLevels.Error, entry.LogLevel);
            Assert.True(entry.ExtendedProperties.Contains("Order"));

            TalroroLogEntry back = TalroroLogEntry.FromXML<TalroroLogEntry>(SyteVia.Common.Serialization.SerializationUtility.ToXML(entry));
            Assert.Equal("bad", back.Exception.Message);
            Assert.Equal("inner", Assert.Single(back.InnerException).Message);
            Assert.Equal(5, back.EventID);
            Assert.Equal("ann", back.ExtendedProperties.Single(p => p.Name == "User").Value);
            Assert.Equal("17", back.ExtendedProperties.Single(p => p.Name == "Order").Value);
        }

        [Fact]
        public void ExceptionUtilityStringsDataAndStackTraces()
        {
            Exception inner = new FormatException("inner");
            Exception outer = new InvalidOperationException("outer", inner);
            outer.Data["Key"] = "Value";

            string text = ExceptionUtility.GetExceptionString(outer);
            Assert.Contains("outer", text);
            Assert.Contains("inner", text);
            Assert.Contains("Key", text);

            ExceptionUtility.CopyExceptionData(outer, inner);
            Assert.Equal("Value", inner.Data["Key"]);
            ExceptionUtility.SetExceptionData(inner, "Key", "Other");
            Assert.Equal("Other", inner.Data["Key"]);
            // GetRealException strips the wrapper and returns the very same inner instance.
            Assert.Same(inner, ExceptionUtility.GetRealException(new TargetInvocationException(inner)));

            Exception thrown = null;
            try
            {
                // The exception that escapes keeps its message, and its stack trace still names
                // this test method, where it was first thrown.
                try { throw new InvalidOperationException("deep"); }
                catch (Exception ex) { ExceptionUtility.PreserveStackTraceAndThrow(ex); }
            }
            catch (Exception ex) { thrown = ex; }
            Assert.Equal("deep", thrown.Message);
            Assert.Contains(nameof(ExceptionUtilityStringsDataAndStackTraces), thrown.StackTrace);
        }

        [Fact]
        public void FailedCallIsRetriedSilentlyAndGivesItsValue()
        {
            // With up to three silent retries, one failure and then a success gives 42 after two
            // calls, and RetryFunctionCalled shows the value came from the retry.
            RetryManager.Instance.SilentRetry = true;
            RetryManager.Instance.MaxRetryCount = 3;
            FlakyClient client = new FlakyClient();
            client.Retry += (sender, e) => RetryManager.Instance.AutoRetryAndShowMessage(e);

            Assert.Equal(42, client.GetAnswer());
            Assert.Equal(2, client.Calls);
            Assert.True(client.RetryFunctionCalled);
        }

        [Fact]
        public void CallThatKeepsFailingIsLoggedWhenItsRetriesRunOut()
        {
            string source = UseEventLog("Retry Test");
            RetryManager.Instance.SilentRetry = true;
            // The client's own MaxRetryCount of 2 sets the limit, so one call plus two retries
            // makes 3 calls. The WebException then escapes, GetRealException allowing for a
            // wrapper, and exactly one entry is logged.
            RetryManager.Instance.MaxRetryCount = 0;
            FlakyClient client = new FlakyClient { Failures = int.MaxValue, MaxRetryCount = 2 };
            client.Retry += (sender, e) => RetryManager.Instance.AutoRetryAndShowMessage(e);

            Exception thrown = Record.Exception(() => client.GetAnswer());
            Assert.IsType<WebException>(ExceptionUtility.GetRealException(thrown));
            Assert.Equal(3, client.Calls);
            Assert.Single(LoggedBy(source));
        }

        [Fact]
        public void WebServiceExceptionsByHostAndStatus()
        {
            // A ProtocolError counts only when its URI data holds an absolute address like the
            // listed one; a relative URI or no URI does not. A Timeout counts without a URI, and a
            // non-web exception does not count.
            WebException listed = new WebException("x", WebExceptionStatus.ProtocolError);
            listed.Data["URI"] = "http://api.updatecenter.example/v1";
            WebException relative = new WebException("x", WebExceptionStatus.ProtocolError);
            relative.Data["URI"] = "/v1/orders";

            Assert.True(RetryManager.Instance.IsWebServiceException(listed));
            Assert.False(RetryManager.Instance.IsWebServiceException(relative));
            Assert.True(RetryManager.Instance.IsWebServiceException(new WebException("x", WebExceptionStatus.Timeout)));
            Assert.False(RetryManager.Instance.IsWebServiceException(new WebException("x", WebExceptionStatus.ProtocolError)));
            Assert.False(RetryManager.Instance.IsWebServiceException(new InvalidOperationException()));
        }
    }
}

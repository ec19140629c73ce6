/*
 * Checks two pieces of the exception-logging configuration: a custom section read through
 * ConfigurationManager, and the handler element collection, which finds, replaces and removes
 * elements by their Name.
 */
using System.Configuration;
using SyteVia.DriverDetective.ExceptionLogging.Configuration;
using Xunit;

namespace SyteVia.Tests.Common
{
    public class ConfigurationTests
    {
        [Fact]
        public void SectionHandlerReadsATypedSection()
        {
            // The cast only succeeds when the configuration maps "plainSettings" to the
            // PlainSettings type.
            PlainSettings section = (PlainSettings)ConfigurationManager.GetSection("plainSettings");
            Assert.Equal("from config", section.Name);
            Assert.Equal(7, section.Count);
        }

        [Fact]
        public void ElementCollectionFindsAddsReplacesAndRemovesByName()
        {
            ExceptionHandlerElementCollection handlers = new ExceptionHandlerElementCollection();
            handlers.Add(new ExceptionHandlerElement { Name = "Client", Type = "A" });
            handlers.Add(new ExceptionHandlerElement { Name = "Other", Type = "B" });

            Assert.Equal("A", handlers["Client"].Type);
            Assert.Null(handlers["Missing"]);

            // Assigning through the indexer with a name already present replaces that element
            // instead of adding one, so Count stays at 2.
            handlers["Client"] = new ExceptionHandlerElement { Name = "Client", Type = "C" };
            Assert.Equal("C", handlers["Client"].Type);
            Assert.Equal(2, handlers.Count);

            handlers.Remove("Client");
            Assert.Null(handlers["Client"]);
            Assert.Equal(1, handlers.Count);
        }
    }
}

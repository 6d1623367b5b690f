using System;
using System.IO;
using TorroTo.Emulation;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TorroTo.Emulation.Tests
{
    public class ApplicationTests
    {
        private readonly QWS3270 qws = new QWS3270();

        [Fact]
        public void StartRejectsMissingArgumentsBeforeLaunching()
        {
            char id = 'A';
            string existing = typeof(QWS3270).Assembly.Location;
            Assert.Throws<ArgumentException>(() => qws.Application.Start(null, "host", ref id));
            Assert.Throws<ArgumentException>(() => qws.Application.Start(existing, "", ref id));
            Assert.Throws<FileNotFoundException>(() => qws.Application.Start(Path.Combine(Path.GetTempPath(), "no-such-emulator"), "host", ref id));
            id = '1';
            Assert.Equal(StatusCode.InvalidPsId, qws.Application.Start(existing, "host", ref id));
        }

        [Fact]
        public void CloseOfANameNothingStartedIsInvalidPsId()
        {
            Assert.Equal(StatusCode.InvalidPsId, qws.Application.Close("never started"));
        }

        [Fact]
        public void ErrorToStringNamesListedCodesOnly()
        {
            Assert.Equal("No Such Field Found", qws.ErrorToString((int)StatusCode.NoSuchField));
            Assert.Equal("Unknown or invalid error number", qws.ErrorToString(12345));
        }
    }
}

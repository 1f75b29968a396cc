/*
 * Unit tests for how ProfNameUtil splits a profile name at underscores, for the ToStrEx, ToInt and
 * ToEnumEx helpers on Role, for DBMappings.EndpointMapping lookups and for PropertyKey.ToString.
 */
using System;
using System.Collections.Generic;
using BRALAZO;
using Xunit;

namespace BRALAZO.Tests
{
    public class NameTests
    {
        [Fact]
        public void ProfileNameSplitsIntoMainAndSub()
        {
            var p = new ProfNameUtil("Game_FPS");
            Assert.Equal("Game", p.MainName);
            Assert.Equal("FPS", p.SubName);
            Assert.Equal("Game_FPS", p.FullName);
            Assert.True(p.HasSubProfile);
        }

        [Fact]
        public void ProfileNameTrimsExtraUnderscores()
        {
            // Repeated and trailing underscores are dropped: "A__B_" gives main A and sub B, while
            // "A_" has no sub profile and its FullName is only "A".
            var p = new ProfNameUtil("A__B_");
            Assert.Equal("A", p.MainName);
            Assert.Equal("B", p.SubName);

            var noSub = new ProfNameUtil("A_");
            Assert.False(noSub.HasSubProfile);
            Assert.Equal("A", noSub.FullName);
        }

        /// <summary>
        /// A name with no underscore ("Game") or with an empty main part ("_FPS") leaves both names
        /// null.
        /// </summary>
        [Theory]
        [InlineData("Game")]
        [InlineData("_FPS")]
        public void ProfileNameWithoutMainPartHasNoNames(string name)
        {
            var p = new ProfNameUtil(name);
            Assert.Null(p.MainName);
            Assert.Null(p.SubName);
        }

        [Fact]
        public void EnumConvertsToNameAndIntAndBack()
        {
            Assert.Equal("eMultimedia", Role.eMultimedia.ToStrEx());
            Assert.Equal(2, Role.eCommunications.ToInt());
            Assert.Equal(Role.eConsole, "eConsole".ToEnumEx(typeof(Role)));
        }

        [Fact]
        public void UnknownEnumNameThrows()
        {
            // The name lookup is case-sensitive, and an unknown name fails with
            // KeyNotFoundException rather than ArgumentException.
            Assert.Throws<KeyNotFoundException>(() => "econsole".ToEnumEx(typeof(Role)));
        }

        [Fact]
        public void EndpointMappingNamesListedFormFactorsOnly()
        {
            Assert.Equal("headphone_port", DBMappings.EndpointMapping[3]);
            Assert.Equal("hdmi", DBMappings.EndpointMapping[9]);
            // Form factor 2 is not in the mapping, so the indexer throws instead of returning a
            // default.
            Assert.Throws<KeyNotFoundException>(() => DBMappings.EndpointMapping[2]);
        }

        [Fact]
        public void PropertyKeyFormatsGuidAndPid()
        {
            var key = new PropertyKey { fmtid = new Guid("1da5d803-d492-4edd-8c23-e0c0ffee7f0e"), pid = 5 };
            // The expected text is the lowercase braced GUID, a comma, then the pid in decimal.
            Assert.Equal("{1da5d803-d492-4edd-8c23-e0c0ffee7f0e},5", key.ToString());
        }
    }
}

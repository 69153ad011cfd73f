using System;
using JalleRio.Windows.Common.Models;
using Xunit;

namespace Lorvino.Tests.Common
{
    public class IdentifierTests
    {
        [Fact]
        public void IdsWithTheSameValueAreEqual()
        {
            Assert.True(UserId.Create("211651161") == UserId.Create("211651161"));
            Assert.False(UserId.Create("1") != UserId.Create("1"));
            Assert.Equal(Oid.Create("abc").GetHashCode(), Oid.Create("abc").GetHashCode());
            Assert.True(Oid.Create("abc") != Oid.Create("ABC"));
            Assert.False(UserId.Create("1") == null);
            Assert.True((UserId)null == null);
        }

        [Fact]
        public void IdsOfDifferentKindsNeverMatch()
        {
            Assert.False(Oid.Create("x").Equals(Lid.Create("x")));
        }

        [Fact]
        public void UserIdGivesItsIntegerValue()
        {
            Assert.Equal(211651161, UserId.Create("211651161").IntegerValue);
            Assert.Throws<FormatException>(() => UserId.Create("-12a").IntegerValue);
        }

        [Fact]
        public void AnOidIsValidOnlyWithAValue()
        {
            Oid missing = null;

            Assert.True(Oid.Create("x1y2").IsValid());
            Assert.False(Oid.Create("").IsValid());
            Assert.False(Oid.Create(null).IsValid());
            Assert.False(missing.IsValid());
        }
    }
}

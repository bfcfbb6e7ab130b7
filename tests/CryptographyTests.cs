/*
 * Checks that the mobile Encrypt chooses its cipher by server version, as seen from what the
 * rendezvous side can decrypt, and that the old format turns a changed message into an empty
 * string rather than an exception.
 */
using System;
using Xunit;
using MobileCryptography = ELBEREN.Common.Mobile.Cryptography;
using Rendezvous = Elberen.Rendezvous.Cryptography;

namespace ELBEREN.Tests
{
    public class CryptographyTests
    {
        [Fact]
        public void EncryptPicksTheCipherByServerVersion()
        {
            var des = MobileCryptography.Encrypt("secret", new Version("7.9.0.0"));
            Assert.Equal(des, MobileCryptography.Encrypt("secret", new Version("7.9.0.0")));
            // Below 8.0 the output is the same on every call, and the rendezvous side's old
            // decrypt gives "" for it.
            Assert.Equal("", Rendezvous.DecryptText_Old(des));

            var oldAes = MobileCryptography.Encrypt("secret", new Version("8.0.0.0"));
            Assert.Equal("secret", Rendezvous.DecryptText_Old(oldAes));
            Assert.NotEqual(oldAes, MobileCryptography.Encrypt("secret", new Version("8.2.9.0")));

            var newAes = MobileCryptography.Encrypt("secret", new Version("8.3.0.0"));
            Assert.Equal("secret", Rendezvous.DecryptText(newAes));
            Assert.Equal("", Rendezvous.DecryptText_Old(newAes));
        }

        [Fact]
        public void OldFormatRejectsATamperedMessage()
        {
            var message = Convert.FromBase64String(Rendezvous.EncryptText_Old("secret"));
            // Flips the lowest bit of the middle byte; for a 48-byte message that is byte 24.
            message[message.Length / 2] ^= 1;
            Assert.Equal("", Rendezvous.DecryptText_Old(Convert.ToBase64String(message)));
        }
    }
}

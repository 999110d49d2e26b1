using System;
using System.IO;
using System.Runtime.InteropServices;
using com.sybevo.protocol;
using Sybevo.EVLADEX.Jci;
using Xunit;

namespace GenericReader.Tests
{
    public class ProtocolTests
    {
        [Fact]
        public void PageWithComponentsRoundTrips()
        {
            Msg link = new Msg(9).SInt(1, 7).SInt(2, -3).Str(3, "a=b");
            Msg text = new Msg(24).Str(2, "Hello").List(4, link);
            Msg footer = new Msg(29).Str(2, "Go").List(4, new Msg(9).SInt(1, 2));
            Msg page = new Msg(8).Int(1, 5).Int(2, 77).Short(4, 240).Short(5, 320)
                .List(10, footer)
                .List(11, new Msg(10).Int(1, 11).Short(5, 240).Short(6, 20).List(23, text),
                          new Msg(10).Int(1, 12).List(15, new Msg(16).Bool(1, true)));

            IncomingMsgPage p = Assert.IsType<IncomingMsgPage>(page.Parse());
            Assert.Equal(5, p.getId());
            Assert.Equal(77, p.getUniqueid());
            Assert.Equal(240, p.getWidth());
            Assert.Equal(320, p.getHeight());
            Assert.Equal("Go", p.getFooter().getLsklabel());
            Assert.Equal(2, p.getComponents().Length);
            IncomingMsgComponent c = p.getComponents()[0];
            Assert.Equal(11, c.getId());
            Assert.Equal(20, c.getHeight());
            Assert.Equal("Hello", c.getText().getText());
            Assert.Equal(7, c.getText().getSelect().getPagenum());
            Assert.Equal(-3, c.getText().getSelect().getNumparam());
            Assert.Equal("a=b", c.getText().getSelect().getParam());
            Assert.True(p.getComponents()[1].getPanel().getHasbgimage());
        }

        [Fact]
        public void ValuesKeepTheirSignAndSize()
        {
            // 40000 is above 32767, so the length cannot fit a signed 16-bit field. The last byte
            // 0xFF must come back as sbyte -1.
            byte[] data = new byte[40000];
            data[39999] = 0xFF;
            Msg image = new Msg(31, true).Int(1, -9997).Int(2, int.MaxValue).Bytes(4, data).Bool(6, true);
            IncomingMsgResponseImage img = Assert.IsType<IncomingMsgResponseImage>(image.Parse());
            Assert.Equal(-9997, img.getImageid());
            Assert.Equal(int.MaxValue, img.getParam1());
            Assert.Equal(40000, img.getImagedata().Length);
            Assert.Equal(-1, img.getImagedata()[39999]);
            Assert.True(img.getDone());

            // int.MinValue / 4 is -536870912, a large negative value; "é€" takes two- and
            // three-byte UTF-8 sequences.
            Msg redirect = new Msg(45).SInt(1, -9999).SInt(2, int.MinValue / 4).Str(3, "é€").Byte(4, -2);
            IncomingMsgEventRedirect r = Assert.IsType<IncomingMsgEventRedirect>(redirect.Parse());
            Assert.Equal(-9999, r.getPageid());
            Assert.Equal(int.MinValue / 4, r.getContentid());
            Assert.Equal("é€", r.getParams());
            Assert.Equal(-2, r.getExtra());

            Assert.Equal(3, new Msg(5).size());
            // One short of 127 adds 2 bytes to the body, so after the type byte 5 the two-byte
            // length reads 0, 2.
            Assert.Equal(new byte[] { 5, 0, 2, 0x21, 0x7F }, new Msg(5).Short(1, 127).getMessage());
        }

        [Fact]
        public void StringsAreUtf8AndAMalformedOneIsRejected()
        {
            // The emoji lies outside the 16-bit range, a surrogate pair in .NET and four bytes in
            // UTF-8.
            Msg redirect = new Msg(45).Str(3, "a😀b");
            IncomingMsgEventRedirect r = Assert.IsType<IncomingMsgEventRedirect>(redirect.Parse());
            Assert.Equal("a😀b", r.getParams());

            // a continuation byte where a character should start
            byte[] bad = new Msg(45).Str(3, "ab").getMessage();
            // 0x80 is a continuation byte, so the string now begins in the middle of a character.
            bad[Array.IndexOf(bad, (byte)'a')] = 0x80;
            Assert.ThrowsAny<Exception>(() => IncomingMessageFactory.parseMessage(new DataInputStream(new MemoryStream(bad))));

            // JCI's own strings, and a read into the middle of a buffer
            MemoryStream m = new MemoryStream();
            DataOutputStream d = new DataOutputStream(m);
            d.writeUTF("Café");
            d.write(new byte[] { 1, 2, 3 });
            d.Flush();
            DataInputStream jci = new DataInputStream(m.ToArray());
            Assert.Equal("Café", jci.readUTF());
            sbyte[] buffer = new sbyte[5];
            // The offset applies to the buffer, so the first two slots stay 0.
            jci.read(buffer, 2, 3);
            Assert.Equal(new sbyte[] { 0, 0, 1, 2, 3 }, buffer);
        }

        [Fact]
        public void WrongWireTypeThrows()
        {
            // page id (tag 1) is an int; a string under that tag must not be misread
            Assert.ThrowsAny<Exception>(() => new Msg(8).Str(1, "5").Parse());
        }

        [Fact]
        public void UnknownTagIsSkipped()
        {
            // Tags 20 to 22 are unknown to a location event, one each of int, string and list. All
            // must be passed over for tag 1 to be read.
            Msg loc = new Msg(46).Int(20, 300).Str(21, "x").Strs(22, "a", "b").Byte(1, -1);
            IncomingMsgEventLocation l = Assert.IsType<IncomingMsgEventLocation>(loc.Parse());
            Assert.Equal(-1, l.getBehavior());
        }

        [Fact]
        public void ListOfWrongEmbeddedTypeThrows()
        {
            // Tag 11 holds component messages (type 10), so a type 9 inside it is refused. Tag 10
            // holds a single footer, so two are refused.
            Assert.Throws<ApplicationException>(() => new Msg(8).List(11, new Msg(9).SInt(1, 1)).Parse());
            Assert.Throws<ApplicationException>(() => new Msg(8).List(10, new Msg(29), new Msg(29)).Parse());
        }

        [Guid("0f8fad5b-d9cb-469f-a165-70867728950e")]
        private class WithGuid { }

        /// <summary>
        /// GuidAttribute is not inherited, so the subclass has no GUID of its own and Guid.Empty is
        /// expected.
        /// </summary>
        private class WithoutGuid : WithGuid { }

        [Fact]
        public void TypeGuidIsTheTypesOwn()
        {
            Assert.Equal(new Guid("0f8fad5b-d9cb-469f-a165-70867728950e"), System.Windows.Forms.TypeHelper.GetTypeGuid(typeof(WithGuid)));
            Assert.Equal(Guid.Empty, System.Windows.Forms.TypeHelper.GetTypeGuid(typeof(WithoutGuid)));
        }
    }
}

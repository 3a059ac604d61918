/*
 * Makes a StringWriter report UTF-8 as its Encoding instead of the base class's default.
 */
namespace System.IO
{

    internal class StringWriterUTF8 : StringWriter
	{
        public override Text.Encoding Encoding
	{
		get
		{
			return Text.Encoding.UTF8;
		}
	}
	}
}

/*
 * Each processed line returns the parser state to use for the next line.
 */
namespace Jalrobex.PyxisG3
{
	public interface IParserState
	{
		IParserState ProcessIncomingLine(string payload);
	}

}

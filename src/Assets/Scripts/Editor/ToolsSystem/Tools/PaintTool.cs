public class PaintTool : AbstractTool
{
}

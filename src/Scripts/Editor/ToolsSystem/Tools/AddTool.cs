public class AddTool : AbstractTool
{
}

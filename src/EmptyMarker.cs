/// <summary>
/// Holds no fields or behavior, only an empty parameterless constructor.
/// </summary>
public class EmptyMarker
{
    public EmptyMarker()
    {

    }

}

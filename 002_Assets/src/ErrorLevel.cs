/// <summary>How serious a missing value is, for [RequiredValue].</summary>
public enum ErrorLevel
{
    NoError,
}

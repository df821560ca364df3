/*
 * Extends XPAwardComponent with one serialised id field, XPUid, marked as a content field.
 */
using WelreLia;

public class DeathXPAwardComponent : XPAwardComponent
{
    [ContentField]
    public int XPUid;
}

/// <summary>Takes down the toast of a kind (and, for invitations, from an inviter).</summary>
public class HideToastEvent : Cueb
{
    public TUUIToastPopUp.ToastType toastType;
    public string inviter;
}

/// <summary>
/// Shows a user's name and level in labels found during Awake, plus an optional number sprite. The
/// "Number" child is looked up with the Through variants and assigned even when missing, so
/// SetNumberUI checks it for null. UserName and Rank are assigned only when their lookups succeed,
/// yet the display methods use them without checks.
/// </summary>
public class UserNameUI : UnityEngine.MonoBehaviour {
    public UserNameUI() {
    }
    public UILabel Rank {
        get;
        set;
    }
    public UILabel UserName {
        get;
        set;
    }
    public UISprite NumberUI {
        get;
        set;
    }
    private void Awake() {
        UnityEngine.GameObject childObj;
        UILabel label;
        UISprite sprite;
        bool found;
        bool hasComponent = false;
        found = Utility.FindChildNullCheckThrough(base.gameObject.transform, "Number", out childObj);
        hasComponent = Utility.ComponentNullCheckThrough<UISprite>(childObj, out sprite);
        NumberUI = sprite;
        found = Utility.FindChildNullCheck(base.gameObject.transform, "UserName", out childObj);
        hasComponent = Utility.ComponentNullCheck<UILabel>(childObj, out label);
        // If the UserName label is missing, the method returns before searching for Rank, so Rank
        // stays null as well.
        if (!found || !hasComponent) {
            return;
        }
        UserName = label;
        found = Utility.FindChildNullCheck(base.gameObject.transform, "UserRankAll/UserRankNum", out childObj);
        hasComponent = Utility.ComponentNullCheck<UILabel>(childObj, out label);
        if (!found || !hasComponent) {
            return;
        }
        Rank = label;
    }
    private void Start() {
    }
    private void Update() {
    }
    public void UpdatePrmDisplay(UserStatusData uData) {
        // A null user leaves the labels as they were.
        if (uData == null) {
            return;
        }
        UserName.text = uData.Name;
        Rank.text = uData.Level.ToString();
    }
    public void UpdatePrmDisplay(string Name, int Level) {
        UserName.text = Name;
        Rank.text = Level.ToString();
    }
    public void SetNumberUI(int Index) {
        if ((UnityEngine.Object)NumberUI == (UnityEngine.Object)null) {
            return;
        }
        // The sprite name is the prefix followed by the index, so Index 3 selects
        // NUMBER_SPRITE_NAME + "3".
        NumberUI.spriteName = GameConst.NUMBER_SPRITE_NAME + Index;
    }
    public void ResetPrmDisplay() {
        string empty = string.Empty;
        UserName.text = empty;
        Rank.text = empty;
    }
}

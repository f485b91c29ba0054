/// <summary>
/// A friend as the game server sends it. Each friends request fills only its own fields: the map
/// gets name, photo and current level, the level window name, photo and score, the invite list
/// id, name and photo.
/// </summary>
public class Friend
{
    public string id;
    public string name;
    public string photoUrl;
    public int score;
    public int currLevelId;
}

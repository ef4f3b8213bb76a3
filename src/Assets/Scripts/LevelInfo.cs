// A level that can be saved in the level file format.
public interface LevelInfo
{
	string GetAsString();
}

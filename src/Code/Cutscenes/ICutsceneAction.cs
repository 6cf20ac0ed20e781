//An action in a cutscene sequence.
public interface ICutsceneAction
{
	void Init();

	Cutscene.Status Update(float deltaTime);
}

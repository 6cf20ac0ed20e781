/*
 * Stays on the state stack until the cinematic flag goes false, then has its parent pop.
 */
using RSG;

public class CinematicState : AbstractState {

    public void OnUpdate(bool cinematicActive) {
        if (!cinematicActive) {
            Parent.PopState();
        }
    }
}

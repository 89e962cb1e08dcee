/// <summary>
/// A state of the game mode, raised through ClientServerInteractor.ModeStateChanged.
/// </summary>
public abstract class State { }

public class Preparation : State { }

public class FirstPreparation : Preparation { }

public class InRound : State { }

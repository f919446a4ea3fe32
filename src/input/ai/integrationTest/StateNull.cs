/*
 * An empty state with no behavior of its own, usable wherever a State instance is required.
 */
namespace input.ai.integrationTest
{
  public class StateNull : State
  {
  }
}

/*
 * Runs a per-frame callback while enabled: after Trigger, each Update runs updateRoutine until
 * Finish clears the flag and, by default, runs finishRoutine once.
 */
using System;

public class Sequencer
{
  bool update;

  public Action updateRoutine;
  public Action finishRoutine;

  public bool Updating
  {
    get { return update; }
  }

  public void Update()
  {
    if(!update || updateRoutine == null)
      return;

    updateRoutine();
  }

  public void Trigger()
  {
    update = true;
  }

  public void Finish(bool callFinisheRoutine = true)
  {
    update = false;

    if(callFinisheRoutine && finishRoutine != null)
      finishRoutine();
  }
}

using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class Manager : MonoBehaviour
{
	#region Fields

	[SerializeField] private Image[] plates;
	[SerializeField] private Image[] forks;
	[SerializeField] private Slider SimSpeed;
	private Text deadlockText;
    private bool deadlocked;
	private Toggle deadlockPrevention;
	#endregion

	#region Simulator Functions

	// Initialize the Philosophers system
	void Start()
	{
		// Reset must run before the coroutines start, so every fork begins white and no diner
		// starts out owning anything.
		deadlockPrevention = transform.FindChild("CanDeadlock").GetComponent<Toggle>();
        deadlockText = transform.FindChild("DeadlockText").GetComponent<Text>();
        Reset();

        // Coroutines all run on the main thread and only switch at a yield, so each check-and-take
        // of a fork finishes before another diner can look at it.
        for(int i = 0; i < 5; i++) StartCoroutine(Philosopher(i));
	}
    // Called once per frame, checks if the simulation is in deadlock
    void Update()
    {
        // Fork ownership is encoded only by colour: white means free, a plate colour means that
        // diner holds it. The first pattern is every diner holding its left fork (diner 4's
        // magenta on fork 0), the second every diner holding its right fork.
        if ((forks[0].color == Color.magenta && forks[1].color == Color.red && forks[2].color == Color.blue && forks[3].color == Color.green && forks[4].color == Color.yellow) ||
            (forks[0].color == Color.red && forks[1].color == Color.blue && forks[2].color == Color.green && forks[3].color == Color.yellow && forks[4].color == Color.magenta))
        {
            // Nothing here clears the flag or hides the message; only Reset does, so the message
            // stays up once shown.
            deadlocked = true;
            deadlockText.enabled = true;
        }
    }
    /// <summary>
    /// Resets the simulation and changes the plates/forks accordingly
    /// </summary>
    public void Reset()
    {
        deadlocked = false;
        deadlockText.enabled = false;
        // These colours are the ownership marks compared in Update, CanEat and the fork helpers,
        // so they must stay distinct from each other and from white.
        plates[0].color = Color.red;
		plates[1].color = Color.blue;
		plates[2].color = Color.green;
		plates[3].color = Color.yellow;
		plates[4].color = Color.magenta;
        for (int i = 0; i < 5; i++)
        {
            forks[i].color = Color.white;
            // Child 0 of each plate is the eating indicator, turned on only while that diner eats.
            plates[i].transform.GetChild(0).GetComponent<Image>().enabled = false;
        }
    }

	/// <summary>
	/// Philosopher performs thinking, picks up forks, sees if can eat or not, eats and puts forks down
	/// </summary>
	/// <returns>The philosopher's actions</returns>
	/// <param name="id">Go to number, it is the philosopher's id</param>
	IEnumerator Philosopher(int id)
	{	

		// The loop never ends; the coroutines stop only when the component is disabled or
		// destroyed.
		while (true)
		{	
			//Philosopher thinks
			//Verify if prevention deadlock is on otherwise philosopher will run algorithm without deadlock prevention
			//If algorithm is on, philosopher has to wait for the forks to be put down or if the opposite philosopher is done eating
			//Once prevention deadlock is verified, philosopher is sure to be ready to eat
			yield return new WaitForSeconds(Random.Range(1f/SimSpeed.value, 4f/ SimSpeed.value));
			// The toggle is read once per cycle, so switching it takes effect at each diner's next
			// attempt.
			if (deadlockPrevention.isOn)
			{	
				//The philosopher picks up first his left fork first then the right one.
				//He will be forced to put his left fork down if the right one is not available
				//A philosopher has to put down his left fork if the right one is used.
				//Therefore both dont hold their right and left fork
				//We can say at the same time that there is no deadlock.
				if ((PickupFork (id, "Left") && !PickupFork (id, "Right")))
					PutdownFork (id, "Left");
			}
			else
			{	
				//This is the algorithm where two philosophers can and will deadlock
				PickupFork (id, "Left");
				// Forks taken here stay held even when the other one is busy. If all five take
				// their left fork, none can take a right one and they stay stuck.
				PickupFork (id, "Right");
			}
			//If the philosopher that is done with thinking, he then can verify if he is able to eat 
			//Philosopher will eat, wait until he is done and put he's left and right fork down (as an accessory for next philosopher.
			if (CanEat (id))
			{
				plates[id].transform.GetChild(0).GetComponent<Image>().enabled = true;
				yield return new WaitForSeconds(Random.Range(1f/SimSpeed.value, 4f/ SimSpeed.value));
				plates[id].transform.GetChild(0).GetComponent<Image>().enabled = false;
				// PutdownFork only releases a fork whose colour matches this diner, so the order
				// of the two calls does not matter.
				PutdownFork (id, "Left");
				PutdownFork (id, "Right");
			}
		}
	}
	#endregion
	#region Helper Functions
	/// <summary>
	/// Checks if philosopher can eat, at which plate he is in, is he using his left and right fork
	/// </summary>
	/// <returns><c>true</c>, if she philosopher is using his left and right fork and is at his plate, <c>false</c> otherwise.</returns>
	/// <param name="plate">Plate, go to number, will be the philsopher's id</param>
	public bool CanEat(int plate)
	{
		// Each diner uses fork `plate` on the right and fork `plate + 1` on the left, and diner 4
		// wraps to fork 0. Any other id returns false.
		switch (plate) 
		{
		case 0: //Philosopher #1 verification 
			if (forks [(plate + 1)].color == plates [plate].color && forks [plate].color == plates [plate].color)
				return true;
			else
				return false;
		case 1:	//Philosopher #2 verification 
			if (forks [(plate + 1)].color == plates [plate].color && forks [plate].color == plates [plate].color)
				return true;
			else
				return false;
		case 2:	//Philosopher #3 verification 
			if (forks [(plate + 1)].color == plates [plate].color && forks [plate].color == plates [plate].color)
				return true;
			else
				return false;
		case 3:	//Philosopher #4 verification 
			if (forks [(plate + 1)].color == plates [plate].color && forks [plate].color == plates [plate].color)
				return true;
			else
				return false;
		case 4:	//Philosopher #5 verification 
			// Fork 0 is diner 4's left fork, which keeps the index inside the five-fork array.
			if (forks [plate - 4].color == plates [plate].color && forks [plate].color == plates [plate].color)
				return true;
			else
				return false;
		}
		return false;
	}

    /// <summary>
    /// Checks if philosopher can pick up the fork and changes it's color to the corresponding philsopher
    /// </summary>
    /// <returns><c>true</c>, if the philosopher can pick up the fork, <c>false</c> otherwise.</returns>
    /// <param name="plate">go to number, will be the philsopher's id </param>
    public bool PickupFork(int plate, string afork)
	{	
		//If forks state depends on left or right fork.
		//Verify if left fork and color, it'll change infunction of the plate(philosopher id).
		//If fork isn't left then verify if right fork and color, it'll change in fonction of the plate still (philosopher id).
		//If the fork is available then we apply the philosopher's plate color to it.
		//If it isn't we won't do it (the philosopher can verify later if the forks are available)
		//In the end, we return true because he picked up forks
		int forkTest = 0;
		// Ids outside 0 to 4 match no case and still return true without taking any fork.
		switch (plate) 
		{
            case 0:
			    forkTest = (afork == "Left") ? plate + 1 : plate;
			    // A fork that is not white is held by someone, possibly this same diner, so asking
			    // again for a fork already held also returns false.
			    if (forks [forkTest].color != Color.white)
				    return false;
			    else
			    	forks [forkTest].color = plates [plate].color;
                break;
            case 1:
                forkTest = (afork == "Left") ? plate + 1 : plate;
                if (forks [forkTest].color != Color.white)
                    return false;
                else
                    forks [forkTest].color = plates [plate].color;
                break;
            case 2:
                forkTest = (afork == "Left") ? plate + 1 : plate;
                if (forks [forkTest].color != Color.white)
                    return false;
                else
                    forks [forkTest].color = plates [plate].color;
                break;
            case 3:
                forkTest = (afork == "Left") ? plate + 1 : plate;
                if (forks [forkTest].color != Color.white)
                    return false;
                else
                    forks [forkTest].color = plates [plate].color;
                break;
            case 4:
					// Diner 4's left fork is fork 0, the same wrap as in CanEat.
					forkTest = (afork == "Left") ? 0 : plate;

				//Therefore fork 1 for philosopher 5 isnt create error because it glitched back to 0 instead of 5!
				if (forks [forkTest].color != Color.white)
				{
					return false;
				}
				else{
					forks [forkTest].color = plates [plate].color;
				}
				break;
		}
		return true;
	}

    /// <summary>
    /// Puts the fork down, checks as well if it's possible to do so.
    /// </summary>
    /// <returns><c>true</c>, if fork was put down, <c>false</c> otherwise.</returns>
    /// <param name="plate">go to number, will be the philsopher's id </param>
    public bool PutdownFork(int plate, string afork)
	{	
		int forkTest = 0;
		//If forks state depends on left or right fork.
		//Verify if left fork and color, it'll change infunction of the plate(philosopher id).
		//If fork isn't left then verify if right fork and color, it'll change in fonction of the plate still (philosopher id).
		//If forks are being used by philosopher, it'll set the fork back to white (the philosopher can verify later if the forks are available again)
		//In the end, we return true because he put down forks
		switch (plate) 
		{
            case 0:
                forkTest = (afork == "Left") ? plate + 1 : plate;

                // Only the owner can release a fork. A call for a fork this diner does not hold
                // changes nothing and returns false.
                if (forks[forkTest].color == plates[plate].color)
                {
                	forks[forkTest].color = Color.white;
                	return true;
                }
                else
                    return false;
            case 1:
                forkTest = (afork == "Left") ? plate + 1 : plate;
                if (forks[forkTest].color == plates[plate].color)
                {
                	forks[forkTest].color = Color.white;
                	return true;
                }
                else
                	return false;
            case 2:
                forkTest = (afork == "Left") ? plate + 1 : plate;
                if (forks[forkTest].color == plates[plate].color)
                {
                	forks[forkTest].color = Color.white;
                	return true;
                }
                else
                	return false;
            case 3:
                forkTest = (afork == "Left") ? plate + 1 : plate;
                if (forks[forkTest].color == plates[plate].color)
                {
                	forks[forkTest].color = Color.white;
                	return true;
                }
                else
                	return false;
            case 4:	//Philosopher #5 got an issue with his left fork's state since it glitches using forkTest - 1
                // Same wrap as in PickupFork: diner 4's left fork is fork 0.
                forkTest = (afork == "Left") ? 0 : plate;
				if (forks [forkTest].color == plates [plate].color)
				{
					forks [forkTest].color = Color.white;
					return true;
				}
				else
					return false;
            }
            // Reached only for ids outside 0 to 4, which release nothing.
            return false;
        }
    #endregion
}

/*
 * Fills the tab with items built from the game's achievements each time it activates, and opens
 * the achievements screen through GPGames, logging in first when needed.
 */
using System.Collections.Generic;

public class UIAchievements : UITab
{
  public UIAchievementItem ItemPrefab;

  private List<UIAchievementItem> items = new List<UIAchievementItem>(16);

  public override void Activate()
  {
    base.Activate();

    UIListItems.RefreshList(items, Singleton<Game>.Instance.Achievements.Achievements, ItemPrefab);
  }

  public void OpenAchievements()
  {
    if(GPGames.Instance.IsLoggedIn == false)
    {
      // The screen opens only if this login reports success.
      GPGames.Instance.Login(false, result => 
      {
        if(result) 
          GPGames.Instance.ShowAchievementsUI();
      });
    }
    else
    {
      GPGames.Instance.ShowAchievementsUI();
    }
  }
}

/*
 * Static helpers for the board and score UI. They size Text and TextMesh fonts by a value's digit
 * count and shorten large piece values with K suffixes. They also color a row of progress images,
 * enable a button once enough board cells show text, and pick the next piece type by balancing
 * ones against twos on the board from ThreeInitManager.Instance.ChessArray. The font helpers parse
 * the label's current text, so int.Parse or float.Parse throws unless it already holds a number.
 */
using System;
using CalbeTor;
using UnityEngine;
using UnityEngine.UI;

public class TextFontScaler
{
  public static void ApplyScoreFontSizes(Text scoreText, Text bestText)
  {
    // Score must parse as an int and best as a float, and larger values get smaller fonts.
    int score = int.Parse(scoreText.text);
    float best = float.Parse(bestText.text);
    if (score >= 0 && score <= 99999)
      scoreText.fontSize = 80;
    else if (score >= 100000 && score <= 999999)
      scoreText.fontSize = 75;
    else if (score >= 1000000 && score <= 9999999)
      scoreText.fontSize = 65;
    else if (score >= 10000000 && score <= 99999999)
      scoreText.fontSize = 58;
    else if (score >= 10000000 && score <= 999999999)
      scoreText.fontSize = 53;
    else
      scoreText.fontSize = 43;
    if (best >= 0.0 && best <= 99999.0)
      bestText.fontSize = 38;
    else if (best >= 100000.0 && best <= 999999.0)
      bestText.fontSize = 32;
    else if (best >= 1000000.0 && best <= 9999999.0)
      bestText.fontSize = 28;
    else if (best >= 10000000.0 && best <= 100000000.0)
      bestText.fontSize = 25;
    else
      bestText.fontSize = 23;
  }

  public static void ApplyIntPairFontSizes(Text mainText, Text secondaryText)
  {
    // Both labels must hold integers, and a negative value falls through to the smallest size in
    // each chain.
    int mainValue = int.Parse(mainText.text);
    int secondaryValue = int.Parse(secondaryText.text);
    if (mainValue >= 0 && mainValue <= 99999)
      mainText.fontSize = 58;
    else if (mainValue >= 100000 && mainValue <= 999999)
      mainText.fontSize = 46;
    else if (mainValue >= 1000000 && mainValue <= 9999999)
      mainText.fontSize = 38;
    else if (mainValue >= 10000000 && mainValue <= 99999999)
      mainText.fontSize = 34;
    else if (mainValue >= 100000000 && mainValue <= 999999999)
      mainText.fontSize = 31;
    else
      mainText.fontSize = 28;
    if (secondaryValue >= 0 && secondaryValue <= 99999)
      secondaryText.fontSize = 38;
    else if (secondaryValue >= 100000 && secondaryValue <= 999999)
      secondaryText.fontSize = 32;
    else if (secondaryValue >= 1000000 && secondaryValue <= 9999999)
      secondaryText.fontSize = 28;
    else if (secondaryValue >= 10000000 && secondaryValue <= 99999999)
      secondaryText.fontSize = 25;
    else
      secondaryText.fontSize = 23;
  }

  public static void ApplyTextFontSize(Text text)
  {
    int value = int.Parse(text.text);
    if (value >= 0 && value <= 99)
      text.fontSize = 36;
    else if (value >= 100 && value <= 999)
      text.fontSize = 33;
    else if (value >= 1000 && value <= 9999)
      text.fontSize = 30;
    else if (value >= 10000 && value <= 99999)
      text.fontSize = 22;
    else if (value >= 100000 && value <= 999999)
      text.fontSize = 18;
    else
      text.fontSize = 15;
  }

  public static int GetSecondsSince2018()
  {
    long ticks = new DateTime(2018, 1, 1, 0, 0, 0, 0).Ticks;
    // Ticks are 100-nanosecond units, so dividing by 10,000 gives milliseconds and then by 1000
    // gives whole seconds since the fixed local-time reference, cast to int.
    long elapsedMs = (DateTime.Now.Ticks - ticks) / 10000L;
    return (int) (elapsedMs / 1000L);
  }

  /// <summary>
  /// Each case colors images 0 to state-1 and resets the rest to the empty color, with the fill
  /// color changing at 1, at 2 to 3 and at 4 to 5. Case 4 needs at least five images and resets
  /// only index 4, and states outside 0 to 5 change nothing.
  /// </summary>
  public static void SetImageColorsByState(
    Image[] images,
    int state)
  {
    Color emptyColor = new Color(0.68f, 0.75f, 0.76f, 1f);
    switch (state)
    {
      case 0:
        for (int index = 0; index < images.Length; ++index)
          images[index].color = emptyColor;
        break;
      case 1:
        images[0].color = new Color(0.95f, 0.62f, 0.47f, 1f);
        for (int index = 1; index < images.Length; ++index)
          images[index].color = emptyColor;
        break;
      case 2:
        for (int index = 0; index <= state - 1; ++index)
          images[index].color = new Color(0.81f, 0.8f, 0.46f, 1f);
        for (int index = state; index < images.Length; ++index)
          images[index].color = emptyColor;
        break;
      case 3:
        for (int index = 0; index <= state - 1; ++index)
          images[index].color = new Color(0.81f, 0.8f, 0.46f, 1f);
        for (int index = state; index < images.Length; ++index)
          images[index].color = emptyColor;
        break;
      case 4:
        for (int index = 0; index <= state - 1; ++index)
          images[index].color = new Color(0.55f, 0.78f, 0.29f, 1f);
        images[4].color = emptyColor;
        break;
      case 5:
        for (int index = 0; index < images.Length; ++index)
          images[index].color = new Color(0.55f, 0.78f, 0.29f, 1f);
        break;
    }
  }

  public static int PickRandomChessType()
  {
    int roll = UnityEngine.Random.Range(0, 100);
    // Rolls 0 to 33 and 34 to 66 both go to the balanced pick between types 1 and 2, so about two
    // thirds of picks are 1 or 2, and rolls 67 to 99 return 3.
    return roll < 0 || roll > 33 ? (roll < 34 || roll > 66 ? 3 : PickBalancedType(ThreeInitManager.Instance.ChessArray, 1, 2)) : PickBalancedType(ThreeInitManager.Instance.ChessArray, 1, 2);
  }

  public static void UpdateChessNumberLabel(GameObject chessObject)
  {
    int realNum = chessObject.GetComponent<Chess>().RealNum;
    float screenScale = AdBridge.instance.GetScreenScale();
    int baseFontSize = 100;
    // ShowNum holds the value divided down to its shown unit, and integer division truncates, so
    // 12,345 becomes 12 and shows "12K".
    if (realNum < 1000)
    {
      chessObject.GetComponent<Chess>().ShowNum = realNum;
      chessObject.GetComponentInChildren<TextMesh>().text = realNum.ToString();
    }
    else if (realNum >= 1000 && realNum <= 999999)
    {
      chessObject.GetComponent<Chess>().ShowNum = realNum / 1000;
      chessObject.GetComponentInChildren<TextMesh>().text = chessObject.GetComponent<Chess>().ShowNum.ToString() + "K";
    }
    else if (realNum >= 1000000 && realNum <= 999999999)
    {
      chessObject.GetComponent<Chess>().ShowNum = realNum / 1000000;
      chessObject.GetComponentInChildren<TextMesh>().text = chessObject.GetComponent<Chess>().ShowNum.ToString() + "KK";
    }
    else
    {
      chessObject.GetComponent<Chess>().ShowNum = realNum / 1000000000;
      chessObject.GetComponentInChildren<TextMesh>().text = chessObject.GetComponent<Chess>().ShowNum.ToString() + "KKK";
    }
    // baseFontSize / 3 is integer division, so 33 * 2.3 = 75.9 casts to 75, 100/12*7 gives 56 and
    // 100/24*11 gives 44. A value of 0 or below matches no range and also gets 44.
    if (realNum > 0 && realNum <= 99)
      chessObject.GetComponentInChildren<TextMesh>().fontSize = baseFontSize;
    else if (realNum >= 100 && realNum <= 999)
      chessObject.GetComponentInChildren<TextMesh>().fontSize = (int) (baseFontSize / 3 * 2.3f);
    else if (realNum >= 1000 && realNum <= 9999)
      chessObject.GetComponentInChildren<TextMesh>().fontSize = baseFontSize;
    else if (realNum >= 10000 && realNum <= 99999)
      chessObject.GetComponentInChildren<TextMesh>().fontSize = (int) (baseFontSize / 3 * 2.3f);
    else if (realNum >= 100000 && realNum <= 999999)
      chessObject.GetComponentInChildren<TextMesh>().fontSize = baseFontSize / 12 * 7;
    else if (realNum >= 1000000 && realNum <= 9999999)
      chessObject.GetComponentInChildren<TextMesh>().fontSize = (int) (baseFontSize / 3 * 2.3f);
    else if (realNum >= 10000000 && realNum <= 99999999)
      chessObject.GetComponentInChildren<TextMesh>().fontSize = baseFontSize / 12 * 7;
    else if (realNum >= 100000000 && realNum <= 999999999)
      chessObject.GetComponentInChildren<TextMesh>().fontSize = baseFontSize / 24 * 11;
    else
      chessObject.GetComponentInChildren<TextMesh>().fontSize = baseFontSize / 24 * 11;
  }

  public static void UpdateButtonInteractable(
    string prefsKey,
    Button button,
    GameObject[,] chessArray)
  {
    // A missing key reads as 0 and disables the button.
    if (PlayerPrefs.GetInt(prefsKey) == 0)
    {
      button.interactable = false;
    }
    else
    {
      int filledCount = 0;
      for (int index1 = 0; index1 < chessArray.GetLength(0); ++index1)
      {
        for (int index2 = 0; index2 < chessArray.GetLength(1); ++index2)
        {
          // Every cell needs an object with a TextMesh child, a cell counts as filled when its
          // text is non-empty, and six filled cells enable the button.
          if (!string.IsNullOrEmpty(chessArray[index1, index2].GetComponentInChildren<TextMesh>().text))
            ++filledCount;
        }
      }
      button.interactable = filledCount >= 6;
    }
  }

  private static int PickBalancedType(
    GameObject[,] chessArray,
    int firstType,
    int secondType)
  {
    // Counts cells whose RealNum is 1 or 2 and passes the larger count and its type first; on a
    // tie the second type is treated as the more common one.
    int oneCount = 0;
    int twoCount = 0;
    for (int index1 = 0; index1 < chessArray.GetLength(0); ++index1)
    {
      for (int index2 = 0; index2 < chessArray.GetLength(1); ++index2)
      {
        if (chessArray[index1, index2].GetComponent<Chess>().RealNum != 0)
        {
          if (chessArray[index1, index2].GetComponent<Chess>().RealNum == 1)
            ++oneCount;
          else if (chessArray[index1, index2].GetComponent<Chess>().RealNum == 2)
            ++twoCount;
        }
      }
    }
    return oneCount <= twoCount ? PickByDifference(twoCount, oneCount, secondType, firstType) : PickByDifference(oneCount, twoCount, firstType, secondType);
  }

  private static int PickByDifference(
    int moreCount,
    int fewerCount,
    int moreType,
    int fewerType)
  {
    int gap = moreCount - fewerCount;
    // A lead of 5 or more always yields the scarcer type: for example, 7 ones and 2 twos give a
    // gap of 5 and return type 2.
    if (gap >= 5)
      return fewerType;
    int roll = UnityEngine.Random.Range(0, 100);
    // Otherwise rolls 0 to 32 (33 of 100) pick the more common type and the other 67 the scarcer
    // one, so a tie between types 1 and 2 gives type 1 about 67% of the time.
    return roll >= 0 && roll < 33 ? moreType : fewerType;
  }
}

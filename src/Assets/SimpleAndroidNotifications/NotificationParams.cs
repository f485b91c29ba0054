using System;
using UnityEngine;

namespace Assets.SimpleAndroidNotifications
{
  /// <summary>
  /// Параметры уведомления.
  /// </summary>
  public class NotificationParams
  {
    /// <summary>
    /// Id уведомления.
    /// </summary>
    public int Id;

    /// <summary>
    /// Задержка перед появлением уведомления.
    /// </summary>
    public TimeSpan Delay;

    /// <summary>
    /// Заголовок.
    /// </summary>
    public string Title;

    /// <summary>
    /// Содержимое.
    /// </summary>
    public string Message;

    /// <summary>
    /// Альтернативное содержимое для случаев в которых Message не отображается.
    /// </summary>
    public string Ticker;

    /// <summary>
    /// Иконка.
    /// </summary>
    public NotificationIcon SmallIcon;

    /// <summary>
    /// Цвет иконки.
    /// </summary>
    public Color SmallIconColor;

    /// <summary>
    /// Название дополнительной иконки.
    /// </summary>
    public string LargeIcon;

    /// <summary>
    /// Включить/выключить звук.
    /// </summary>
    public bool Sound = true;

    /// <summary>
    /// Вибрация.
    /// </summary>
    public bool Vibrate = true;

    /// <summary>
    /// Вспышка.
    /// </summary>
    public bool Light = true;
  }
}

/*
 * Empty UIBase subclass; all its behaviour comes from UIBase.
 */
using UnityEngine;
using UnityEngine.UI;

public class DemoXHXMark : UIBase
{

}

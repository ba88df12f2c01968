// Stand-in for the Java side of the social/billing SDK (the PPYSocial class that the phone build
// carries). No one is signed in and there are no friends; social screens, posts and achievements
// go nowhere; a payment is answered unpaid on a later frame through the callback it names.
using System.Collections.Generic;
using UnityEngine;

public static class SocialStandIns
{
	public static PPYSocialStandIn Social;

	// registers the stand-ins with the engine's Java bridge
	public static void Register()
	{
		Social = new PPYSocialStandIn();
		AndroidJavaBridge.Register("com.papaya.social.PPYSocial", Social);
	}
}

public class PPYSocialStandIn : JavaStandIn
{
	// status sent back for a payment: below 0 is unpaid
	public int PaymentStatus = -1;

	public override object CallStatic(string method, object[] args)
	{
		switch (method)
		{
		case "friendsList":
			// item 0: the ids, item 1: the names
			return new List<object> { new int[0], new string[0] };
		case "showPayment":
			// showPayment(activity, name, desc, price, payload, obj, callback)
			PaymentAnswer answer = new GameObject("payment answer").AddComponent<PaymentAnswer>();
			answer.m_target = (string)args[5];
			answer.m_callback = (string)args[6];
			answer.m_message = PaymentStatus + ";" + args[4];
			return null;
		}
		return null;
	}
}

// sends the payment's answer one frame after the request
public class PaymentAnswer : MonoBehaviour
{
	internal string m_target;
	internal string m_callback;
	internal string m_message;

	void Update()
	{
		GameObject target = GameObject.Find(m_target);
		if (target != null)
			target.SendMessage(m_callback, m_message);
		Destroy(gameObject);
	}
}

namespace AntiSmoke
{
	using UnityEngine;
	using UnityEngine.UI;

	/// <summary>
	/// A monster's health bar: the Image's fill shows hp of maxHp.
	/// </summary>
	public class HPBar : MonoBehaviour
	{
		public Image bar;

		private int m_Hp;
		private int m_MaxHp;

		public int hp
		{
			get { return m_Hp; }
			set { m_Hp = value; Show(); }
		}

		public int maxHp
		{
			get { return m_MaxHp; }
			set { m_MaxHp = value; Show(); }
		}

		private void Show()
		{
			bar.fillAmount = Mathf.Clamp01(m_Hp * 1.0f / m_MaxHp);
		}
	}
}

// ステージチュートリアルのフラグは TutorialManager.TutorialFlg 一つだけ。外のクラスからは TutorialFlg で呼ぶ。
global using TutorialFlg = TutorialManager.TutorialFlg;

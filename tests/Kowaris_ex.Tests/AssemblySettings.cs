using Xunit;

// テストは設定、記録、キー入力などの静的な状態を共有するため、並列に実行しない
[assembly: CollectionBehavior(DisableTestParallelization = true)]
